/*
 * Loads every user-facing string for one language from the pipe-separated Languages text resource
 * into textTable, then restyles the registered TextMeshes with that language's font, material,
 * size, line spacing and vertical offset. Instance finds the scene's Language object on first use
 * and loads the default language; LoadLanguage rebuilds the table, calls UpdateLanguageOfTexts,
 * then raises onFinishedUpdatingTexts with the previous language as sender.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class Language : MonoBehaviour {
    public const string LANGUAGE_PREF = "Language";
	
	public List<TextMesh> allTextMeshesInThaHouse;
	
	/// <summary>
	/// Parallel lists: the position of a language here indexes its font, scale, spacing, offset and
	/// key in the lists below.
	/// </summary>
	public List<SystemLanguage> languagesSupported;
	public List<Font> correspondingFonts;
    public List<float> correspondingScaleFactors;
    public List<float> correspondingLineSpacing;
    public List<float> correspondingYTransform;
	/// <summary>
	/// Factors currently applied to every mesh, kept so SetFont can divide them out before applying
	/// new ones; 1 means unscaled.
	/// </summary>
	private float lastScaleFactor = 1f;
    private float lastLineSpacing = 1f;
    private float lastYTransform = 0;
	
	public List<KeyCode> correspondingKeys;

    public Dictionary<string, string> textTable = new Dictionary<string, string>();
	public event EventHandler onFinishedUpdatingTexts;

	/// <summary>
	/// Maps each mesh to the offset currently added to its localPosition, so a later change can
	/// subtract it first.
	/// </summary>
	Dictionary<TextMesh, Vector3> meshesMovedBecauseOfCrappyFont = new Dictionary<TextMesh, Vector3>();
		
	public int GetIndex(SystemLanguage aLanguage){
		for(int i = 0; i < languagesSupported.Count; i++){
			if(languagesSupported[i] == aLanguage){
				return i;
			}
		}
		// An unlisted language falls back to index 0, the first entry of every parallel list.
		return 0;
	}
	
    //---->activation stuff
    private static Language instance;
    public static Language Instance {
        get {
            if (instance == null) {
				TextMeshExtensions.scaleFactors.Clear();
				
                instance = (Language)FindObjectOfType(typeof(Language));
				
				SystemLanguage sysLang = GConst.DefaultLanguage();
				
                instance.LoadLanguage(sysLang);
            }
            return instance;
        }
    }
	private SystemLanguage currentLanguage;
		
    public void LoadLanguage(SystemLanguage aLanguageName) {
		if(aLanguageName != currentLanguage){
			SystemLanguage oldLanguage = currentLanguage;
			
			//revert all text to normal size
			foreach (KeyValuePair<TextMesh,float> kvp in TextMeshExtensions.scaleFactors){
				if(kvp.Key != null){
					// Undoes scaling recorded by TextMeshExtensions: a size of 0.5 with factor
					// 1.25 returns to 0.4; the Unity null check skips destroyed meshes.
					kvp.Key.characterSize *= (1/kvp.Value);
					TextMesh shadowText = TextMeshExtensions.GetShadowText(kvp.Key);
					if(shadowText){
						shadowText.characterSize *= (1/kvp.Value);
					}
				}
			}
			
			TextMeshExtensions.scaleFactors.Clear();
			
	        this.textTable.Clear();
			TextAsset languagesTextAsset = (TextAsset) Resources.Load("Languages", typeof(TextAsset));
			using (StringReader stringReader = new StringReader(languagesTextAsset.text)) {
				string line;
				line = stringReader.ReadLine();
	            // Header row: column 0 holds keys and each further cell a language name matched
	            // against SystemLanguage.ToString(). Empty cells are kept, so columns never shift.
	            string[] words = line.Split(new char[] {'|'});
	            int colIndex = -1;
				for(int i = 0; i < words.Length; i++){
					if(words[i].Equals(aLanguageName.ToString())){
						colIndex = i;
						break;
					}
				}
				if(colIndex == -1){ //language not found in the text, use english
					// Column 1 is taken as English when the requested name is absent, and the
					// stored pref records the language really used.
					colIndex = 1;
					currentLanguage = SystemLanguage.English;
				}else{
					currentLanguage = aLanguageName;
				}
				EPP.SetInt(LANGUAGE_PREF,(int)currentLanguage);
				
	            int lines = 0;
	            while ((line = stringReader.ReadLine()) != null) {
					if (line.Trim().Length == 0) continue;
	                words = line.Split(new char[] {'|'});
					// A literal backslash-n in the file becomes a real line break; on a duplicate
					// key the first value is kept and an error logged.
					string wordAtColIndex = words[colIndex].Replace("\\n","\n");
					
	                if (textTable.ContainsKey(words[0].Trim())) {
	                    DebugMuffin.LogError("key " + words[0].Trim() + " already present");
	                } else {
	                    this.textTable.Add(words[0].Trim(), wordAtColIndex);
	                }
					lines++;
	            }
				
				stringReader.Close();
			}
			
			UpdateLanguageOfTexts();
			if(onFinishedUpdatingTexts != null){
				onFinishedUpdatingTexts(oldLanguage, null);
			}
		}
    }
	
	
	/// <summary>
	/// Sets the font.
	/// </summary>
	/// <param name="tm">Tm.</param>
	/// <param name="index">Index.</param>
	/// <param name="firstUpdate">If set to <c>true</c> first update. If this is the first time the font is set in the game and its using VERY high character size
	/// so no multiplying with the last language size.</param>
	private void SetFont(TextMesh tm, int index, bool firstUpdate){
		if(tm.renderer != null && tm.renderer.sharedMaterial != null){
			tm.font = correspondingFonts[index];
			// The material is loaded by the current material's name from a folder named after the
			// new font. Example: lastScaleFactor 1.2, new factor 0.8 and size 0.6 give 0.6 / 1.2 *
			// 0.8 = 0.4.
			string materialPath = "Fonts/Materials/" + correspondingFonts[index].name + "/" + tm.renderer.sharedMaterial.name;
			Material fontMaterial = (Material) Resources.Load(materialPath);
			tm.renderer.material = fontMaterial;
			
			if(!firstUpdate){
				//first revert to normal size
				tm.lineSpacing *= (1/lastLineSpacing);
				tm.characterSize *= (1/lastScaleFactor);
			}
			tm.characterSize *= correspondingScaleFactors[index];
			tm.lineSpacing *= correspondingLineSpacing[index];
		}
	}
	
	public void UpdateTextMesh(TextMesh tm, int index, bool firstUpdate = false){
		//move the still normal tm up, since the appearing font is much higher and just lying on the position crappy move the text down
		Vector3 applyDir = -tm.transform.up;
		
		SetFont(tm, index, firstUpdate);
		
		if(meshesMovedBecauseOfCrappyFont.ContainsKey(tm)){//not the first run of the game in this level...
			//move go back to original pos because we move it again in the next line!
			tm.transform.localPosition -= meshesMovedBecauseOfCrappyFont[tm];
		}
		
		// The offset scales with the mesh's y scale and new characterSize: scale 1, size 0.4 and
		// factor 0.5 move the text 0.2 units along its down direction; the old offset was removed
		// first so switches do not add up.
		Vector3 applyVector = applyDir * (tm.transform.localScale.y) * tm.characterSize * correspondingYTransform[index];
		if(!meshesMovedBecauseOfCrappyFont.ContainsKey(tm)){
			meshesMovedBecauseOfCrappyFont.Add(tm, applyVector);
		}
		
		meshesMovedBecauseOfCrappyFont[tm] = applyVector;
		
		tm.transform.localPosition += applyVector;
		
		TextMesh shadowText = TextMeshExtensions.GetShadowText(tm);
		if(shadowText){//shadow is on
			SetFont(shadowText, index, firstUpdate);
		}
		
	}
	
	public string GetText(string key){
        if (!textTable.ContainsKey(key)) {
			// A missing key is stored mapped to itself, so the key text is shown and the warning
			// is logged only once.
			textTable.Add(key, key);
            DebugMuffin.LogWarning("key " + key + " does not exist in the textTable dictionary");
        }
		return textTable[key];
	}
	
	//Order the language styled "LEVEL 1" or "1级" in OUR LANGUAGE order!
	internal static string LevelNumberLanguageOrder(string word1, string separator, string word2){
		if(Instance.CurrentLanguage == SystemLanguage.Chinese){
			return word2 + separator + word1;
		}
		return word1 + separator + word2;
	}
	
	private void UpdateLanguageOfTexts(){
		
		if(allTextMeshesInThaHouse.Count > 0){
			int colIndex = GetIndex(currentLanguage);
			
			bool languageTheSame = false;
			TextMesh aSampleTM = null;
			foreach (TextMesh tm in allTextMeshesInThaHouse) {
				if (tm != null){
					aSampleTM = tm;
					break;
				}
			}
			// The first live mesh decides for all: if it already uses the new language's font,
			// font, size and position work is skipped and only the texts are refreshed.
			if(aSampleTM != null && aSampleTM.font == correspondingFonts[colIndex]){
				languageTheSame = true;
			}
			
			foreach (TextMesh tm in allTextMeshesInThaHouse) {
				if (tm != null){
					if(!languageTheSame){
						UpdateTextMesh(tm, colIndex);
					}
					string tmName = TextMeshExtensions.CleanName(tm);
	                if (textTable.ContainsKey(tmName)) {
	                    TextMeshExtensions.SetText(tm, tmName, true);
	                }
				}
            }
			
			// The last values are updated only after every mesh is restyled, since SetFont reads
			// the old ones to revert sizes.
			if(!languageTheSame){
				//update values for future changes when the font is already loaded
				lastScaleFactor = correspondingScaleFactors[colIndex];
        		lastLineSpacing = correspondingLineSpacing[colIndex];
				lastYTransform = correspondingYTransform[colIndex];
			}
        }
    }
	
	public SystemLanguage CurrentLanguage {
		get { 
			return currentLanguage;
		}
	}
}
