/*
 * Button tagged with a SystemLanguage, which is English unless changed in the inspector.
 */
using UnityEngine;

[AddComponentMenu("Game Specific/Buttons/Language Button")]
[DisallowMultipleComponent]
public class LanguageButton : Button
{
	public SystemLanguage language = SystemLanguage.English;
}
