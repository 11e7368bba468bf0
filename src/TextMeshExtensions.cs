using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text setting for the game's TextMeshes: texts go through Language (a key shows its translation,
/// anything else shows as given) and are copied to the shadow text, a TextMesh on a child.
/// </summary>
public static class TextMeshExtensions
{
	/// <summary>
	/// The factor by which SetText has shrunk each mesh (and its shadow) to fit; Language divides it out
	/// before restyling the texts for another language.
	/// </summary>
	public static Dictionary<TextMesh, float> scaleFactors = new Dictionary<TextMesh, float>();

	// Longest line of the text each mesh showed before its first SetText: the width it was laid out for.
	static Dictionary<TextMesh, int> designedLineLengths = new Dictionary<TextMesh, int>();
	static Dictionary<TextMesh, int> messageCounts = new Dictionary<TextMesh, int>();

	/// <summary>
	/// Shows the translation of aText; with fitToDesignedWidth, a text whose longest line is longer than
	/// the mesh was laid out for is shrunk to that width.
	/// </summary>
	public static void SetText(this TextMesh aTextMesh, string aText, bool fitToDesignedWidth = false)
	{
		if (!designedLineLengths.ContainsKey(aTextMesh))
		{
			designedLineLengths[aTextMesh] = string.IsNullOrEmpty(aTextMesh.text) ? 0 : aTextMesh.text.MaxCharsPerLine();
		}

		string shownText = Language.Instance.GetText(aText);
		TextMesh shadowText = GetShadowText(aTextMesh);

		float factor;
		if (scaleFactors.TryGetValue(aTextMesh, out factor))
		{
			Scale(aTextMesh, shadowText, 1f / factor);
			scaleFactors.Remove(aTextMesh);
		}

		aTextMesh.text = shownText;
		if (shadowText)
		{
			shadowText.text = shownText;
		}

		int designedLength = designedLineLengths[aTextMesh];
		int length = shownText.MaxCharsPerLine();
		if (fitToDesignedWidth && designedLength > 0 && length > designedLength)
		{
			factor = (float)designedLength / length;
			Scale(aTextMesh, shadowText, factor);
			scaleFactors[aTextMesh] = factor;
		}
	}

	static void Scale(TextMesh aTextMesh, TextMesh aShadowText, float factor)
	{
		aTextMesh.characterSize *= factor;
		if (aShadowText)
		{
			aShadowText.characterSize *= factor;
		}
	}

	/// <summary>
	/// The language key of a mesh: its object's name, without the "(Clone)" that Instantiate adds.
	/// </summary>
	public static string CleanName(this TextMesh aTextMesh)
	{
		return aTextMesh.gameObject.name.Replace("(Clone)", string.Empty).Trim();
	}

	/// <summary>
	/// The shadow of a text: the TextMesh on its first child that has one; null when it has none.
	/// </summary>
	public static TextMesh GetShadowText(this TextMesh aTextMesh)
	{
		Transform xForm = aTextMesh.transform;
		for (int i = 0; i < xForm.childCount; i++)
		{
			TextMesh shadowText = xForm.GetChild(i).GetComponent<TextMesh>();
			if (shadowText != null)
			{
				return shadowText;
			}
		}
		return null;
	}

	/// <summary>
	/// Shows aText on the mesh for aSeconds, then hides the mesh, unless a newer message has replaced it.
	/// aOwner runs the timer.
	/// </summary>
	public static void DisplayTextMessage(TextMesh aTextMesh, MonoBehaviour aOwner, float aSeconds, string aText)
	{
		int count;
		messageCounts.TryGetValue(aTextMesh, out count);
		count++;
		messageCounts[aTextMesh] = count;

		aTextMesh.gameObject.SetActive(true);
		aTextMesh.SetText(aText);
		aOwner.StartCoroutine(HideTextMessage(aTextMesh, aSeconds, count));
	}

	static IEnumerator HideTextMessage(TextMesh aTextMesh, float aSeconds, int count)
	{
		yield return new WaitForSeconds(aSeconds);
		if (aTextMesh != null && messageCounts[aTextMesh] == count)
		{
			aTextMesh.gameObject.SetActive(false);
		}
	}
}
