/*
 * Static helpers attached as extension methods: a coroutine wait measured in real time,
 * registration of new text meshes with the Language singleton, projection of a collider's bounds
 * to a screen rectangle, and delegate calls that skip null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class MonoBehaviourExtensions{
    /// <summary>
    /// Compares against realtimeSinceStartup, so the wait ignores Time.timeScale. It must be
    /// yielded from a coroutine, and a time of zero or less ends without yielding.
    /// </summary>
    public static IEnumerator RealWaitForSeconds(float aTime){
        float timer = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup-timer<aTime){
            yield return null;
        }
    }

    //! Use this function to make any newly instantiated gameobjects have their text adjusted to current language.
    public static void AddNewTextMeshesToLanguageUpdates(this GameObject aGameObject)
    {
        TextMesh[] textMeshes = aGameObject.GetComponentsInChildren<TextMesh>(true);
        int languageIndex = Language.Instance.GetIndex(Language.Instance.CurrentLanguage);
        foreach (TextMesh aTextMesh in textMeshes)
        {
            // Only text meshes whose parent has no TextMesh are handled, so a mesh nested under
            // another text mesh is skipped.
            if(aTextMesh.transform.parent == null || aTextMesh.transform.parent.GetComponent<TextMesh>() == null){
                if(aTextMesh != null){            
                    Language.Instance.UpdateTextMesh(aTextMesh, languageIndex, true);
                    string cleanName = aTextMesh.CleanName();
                    if (Language.Instance.textTable.ContainsKey(cleanName))
                    {
                        // The contains check stops repeated calls on the same object from adding a
                        // mesh to the list twice.
                        if (!Language.Instance.allTextMeshesInThaHouse.Contains(aTextMesh))
                        {
                            Language.Instance.allTextMeshesInThaHouse.Add(aTextMesh);
                            aTextMesh.SetText(cleanName, true);
                        }
                    }
                }
            }
        }
    }
    
    public static Rect ColliderRectangleBoundaries(this Camera aCamera, Collider aCollider)
    {
        Vector3 world_min = aCollider.bounds.min;
        Vector3 screen_min;
        Vector3 world_max = aCollider.bounds.max;
        Vector3 screen_max = aCamera.WorldToScreenPoint(new Vector3(world_max.x, world_max.y, aCollider.bounds.center.z));
        // Both corners are projected at the bounds' centre depth, and the rect spans from the min
        // corner to the max corner in screen pixels.
        screen_min = aCamera.WorldToScreenPoint(new Vector3(world_min.x, world_min.y, aCollider.bounds.center.z));
        Rect screenRect = new Rect(screen_min.x, screen_min.y, screen_max.x - screen_min.x, screen_max.y - screen_min.y);
        return screenRect;
    }
    
    public static void InvokeSafe (this Action act)
    {
         if (act != null)
         {
            act();
         }
    }
     
     public static void InvokeSafe<T> (this Action<T> act, T param)
    {
         if (act != null)
         {
            act(param);
         }
    }

    public static void InvokeSafe<T, J>(this Action<T,J> act, T param, J param2)
    {
        if (act != null)
        {
            act(param, param2);
        }
    }

}
