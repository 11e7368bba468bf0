/*
 * Maps a one-character currency symbol to a three-letter code from a static table filled once;
 * other strings are returned unchanged.
 */
using System.Collections.Generic;

public class CurrencyTable
{
	private static Dictionary<float, string> asciiToSymbolStringTable;

	static CurrencyTable()
	{
		asciiToSymbolStringTable = new Dictionary<float, string>();
		asciiToSymbolStringTable.Add(8364f, "EUR");
		asciiToSymbolStringTable.Add(163f, "GBP");
		asciiToSymbolStringTable.Add(165f, "JPY");
	}

	public static string GetSymbolStringforCurrency(string currency)
	{
		// Only single-character strings are looked up, so the loop runs at most once. A null
		// currency throws here.
		if (currency.Length == 1)
		{
			foreach (char character in currency)
			{
				// Each character is cast to float to match the table's float keys.
				if (asciiToSymbolStringTable.ContainsKey((float)character))
				{
					return asciiToSymbolStringTable[(float)character];
				}
			}
		}
		// Unknown symbols and longer strings fall through to this line.
		return currency;
	}
}
