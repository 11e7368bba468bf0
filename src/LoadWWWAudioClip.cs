/*
 * Loads an audio file from the application data folder with WWW, then sets it as this object's
 * clip and plays it.
 */
using UnityEngine;
using System.Collections;

public class LoadWWWAudioClip : MonoBehaviour {
	public string audioFileName ="/MenuTheme.mp3";
	IEnumerator Start() {
	string file = Application.dataPath+audioFileName;
		if(!file.StartsWith("file://")){
			file = (file.StartsWith("/") ? "file://" : "file:/") + file;
		}	
		DebugMuffin.Log(file);
		WWW www = new WWW (file);
		yield return www;
		if (www.error == null) {
			DebugMuffin.Log("WWW Ok!");
		} else {
			DebugMuffin.Log("WWW Error: "+ www.error);    
		}
		audio.clip = www.audioClip;
		if(!audio.isPlaying){
			audio.Play ();
		}
	}
}
