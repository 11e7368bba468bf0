using System;
using UnityEngine;
using System.Collections;
using Object = UnityEngine.Object;
#if UNITY_METRO
using AMG.MetroStore;
#endif
#if !UNITY_METRO
using LitJson;
#else
using JsonFx.Json;
#endif
using PlayHaven;

public class SplashScreen : MonoBehaviour {
    public GameObject muffinIcon;
    public GameObject koreanLogo;
    public GameObject theAppsSamsungLogo;
    public GameObject galbeVanLogo;
    public GameObject movieTexturePrefab;
    private GameObject movieTextureObj;

	public PlayHavenManager playhavenManager;

    IEnumerator Start() {
		JoyStickInputHelper.InitializeControls();
		if(!GConst.DemoBuild){
			Destroy(playhavenManager);
		}
		
        if (GConst.KoreanOnlyBuild && GConst.UseTheAppsInKoreanBuild) {
            Instantiate(koreanLogo);
        }

        if (GConst.SamsungBuild) {
            Instantiate(theAppsSamsungLogo);
            yield return new WaitForSeconds(2);
        }
		if(GConst.SteamBuild){
			//play the intro movie texture standalone while we load the logos in OBB
			movieTextureObj = Instantiate(movieTexturePrefab) as GameObject;
		}
		ConditionalCompile.SetScreenOrientation(false);
		if(!GConst.UseOBB){
			PlayMovieLoadMainMenu();
		}
	}

	public void PlayMovieLoadMainMenu(){
		StartCoroutine(PlayMovieLoadMainMenuCR());
	}
	
	private IEnumerator PlayMovieLoadMainMenuCR(){
		
		yield return null;
		
		if(GConst.SteamBuild) {
			yield return StartCoroutine(PlayStandaloneMovieCR());
        } else {
			ConditionalCompile.PlayIntroMovie();
	    }
		yield return null;
		
		// Start the second level
	    ApplicationTools.LoadLevelMainMenu(false);
		
	}
	
	private IEnumerator PlayStandaloneMovieCR() {
		MovieTexture movieTexture = movieTextureObj.renderer.material.mainTexture as MovieTexture;
		
		movieTexture.Play();
		
		while(movieTexture.isPlaying)
		{
			yield return null;
			
			if(JoyStickInputHelper.StandaloneMovieSkip()) {
				movieTexture.Pause(); // this forces refresh of the movieTexture.isPlaying var, otherwise the next yield return never ends
				yield return null;
				Destroy (movieTextureObj);
			}
		}
    }
}
