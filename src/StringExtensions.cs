/*
 * Returns the length of the longest newline-separated line in a string; empty input, or input made
 * only of newlines, yields 0.
 */
using System;
using UnityEngine;

public static class StringExtensions {
	public static int MaxCharsPerLine(this string aString)
	{
		char[] tNewLine = new[] { '\n' };
		var tSplitted = aString.Split(tNewLine, StringSplitOptions.RemoveEmptyEntries);
		int maxChars = 0;
		foreach (string s in tSplitted)
		{
			if (s.Length > maxChars)
			{
				maxChars = s.Length;
			}
		}
		
		return maxChars;
	}
}
