/*
 * Loads textures and audio clips from Resources by path. For character thumbnails, the path is
 * built from a character type. LoadTextureOnEnable uses the loader to fill in a renderer's missing
 * main texture whenever the component is enabled.
 */
using UnityEngine;

public class LoadTextureOnEnable : MonoBehaviour
{
	public string textureName;
	
	void OnEnable ()
	{
		// Loading happens only when no texture is assigned, so enabling the component again keeps
		// the existing texture.
		if (this.renderer.material.mainTexture == null)
		{
			this.renderer.material.mainTexture = ResourceLoader.LoadTexture(textureName);
		}
	}
}

public class ResourceLoader
{
	public static Texture LoadCharacterTexture(PlayerType.CharacterType characterType, bool sketchImage)
	{
        // The enum value's ToString name forms the path, followed by "_sketch" or "_color".
        string path = "CharacterThumbs/" + characterType + "_";
			
		if (sketchImage)
			path += "sketch";
		else
			path += "color";

        Object o = Resources.Load(path, typeof(Texture));
		if (o != null)
		{
			return (Texture)o;	
		}
		return null;
	}
	
	public static Texture LoadLvlUpCharacterThumbSketch(PlayerType.CharacterType characterType)
	{
		string path = "CharacterThumbs/Thumb_" + characterType + "_Sketch";
		Object o = Resources.Load( path, typeof(Texture) );
		if (o != null)
		{
			return (Texture)o;	
		}
		return null;
	}

    public static Texture LoadTexture(string textureName)
    {
        // Resources.Load returns null when nothing matches the path, and the cast keeps that null.
        return (Texture)Resources.Load(textureName, typeof(Texture));
    }

    public static AudioClip LoadAudioClip(string audioClip)
    {
        return (AudioClip)Resources.Load(audioClip, typeof(AudioClip));
    }
}
