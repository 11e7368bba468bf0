/*
 * The Beanstalk level's climb: modules (chunks of platforms, the children of modulesPool, each
 * moduleHeight tall with its pivot at the bottom) are stacked upward from firstModulePosition. The
 * game mode places one per SpawnNextModule; while the local player climbs to within two modules of the
 * top, the game mode is asked for the next (SpawnLevelModule). ResetToInitialState clears the stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelModuleController : MonoBehaviour {
	public Transform modulesPool;
	public Transform firstModulePosition;
	public float moduleHeight = 10f;

	private List<GameObject> spawnedModules = new List<GameObject>();
	private float nextModuleHeight;

	public void SpawnNextModule() {
		if(spawnedModules.Count == 0) {
			nextModuleHeight = firstModulePosition.position.y;
		}
		Transform template = modulesPool.GetChild(Random.Range(0, modulesPool.childCount));
		Vector3 position = new Vector3(firstModulePosition.position.x, nextModuleHeight, firstModulePosition.position.z);
		GameObject module = (GameObject)Instantiate(template.gameObject, position, template.rotation);
		module.transform.parent = transform;
		module.SetActive(true);
		spawnedModules.Add(module);
		nextModuleHeight += moduleHeight;
	}

	public void ResetToInitialState() {
		foreach(GameObject module in spawnedModules) {
			if(module) {
				Destroy(module);
			}
		}
		spawnedModules.Clear();
		nextModuleHeight = firstModulePosition.position.y;
	}

	void Update() {
		PlayerController pc = GamePlayController.Instance.playerController;
		if(spawnedModules.Count > 0 && pc && pc.Alive
			&& pc.XForm.position.y > nextModuleHeight - 2f * moduleHeight) {
			GamePlayController.Handler.SpawnLevelModule();
		}
	}
}
