/*
 * Joins values with commas or semicolons and splits strings on the same separators. The comma
 * versions also convert to and from UTF-8 bytes. The join helpers add a separator after each item
 * and then remove the last one. Splitting gives back the original items only when no item contains
 * the separator.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class StringUtils
{
    private static readonly Encoding encoding = Encoding.UTF8;
    private static readonly char separator = ',';
	
	public static byte[] GetBytesFromString(string s)
	{
		return encoding.GetBytes(s);
	}

    public static byte[] GetBytesFromParams(params object[] param)
    {
        return GetBytesFromString(GetCommaSeparatedParams(param));
    }
	
	public static string GetStringFromBytes(byte[] bytes)
	{
		return encoding.GetString(bytes);
	}
	
	public static string[] GetStringParamsFromString(string s)
	{
		// Splitting "" returns an array holding one empty string, not an empty array.
		return s.Split(separator);
	}
	
	public static string[] GetStringParamsFromBytes(byte[] bytes)
	{
		return GetStringFromBytes(bytes).Split(separator);
	}

    public static string GetCommaSeparatedParams(params object[] param)
    {
        StringBuilder sb = new StringBuilder();
        foreach (object obj in param)
        {
            // Append(object) writes the object's ToString text, and a null item adds nothing,
            // which leaves an empty field.
            sb.Append(obj);
            sb.Append(",");
        }

        // For example, (1, "a", 2.5) gives "1,a,2.5", and no parameters give "".
        if (sb.Length > 0)
            sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }

    public static string GetSemicolonSeparatedParams(List<string> param)
    {
        StringBuilder sb = new StringBuilder();
        foreach (string s in param)
        {
            sb.Append(s);
            sb.Append(";");
        }

        if (sb.Length > 0)
            sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }

    public static string[] GetParamsSplitBySemicolon(string s)
    {
        return s.Split(';');
    }

}
