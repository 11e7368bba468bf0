// Support for the store stand-ins (no plug-in of its own): the plain names and prices they answer with.
internal static class StoreCatalog
{
	// "com.x.y.15points.m" -> "15points"; "com.x.y.alllevels" -> "alllevels".
	internal static string Name(string id)
	{
		string[] parts = id.Split('.');
		for (int i = parts.Length - 1; i >= 0; i--)
		{
			if (parts[i].Length > 1)
			{
				return parts[i];
			}
		}
		return id;
	}

	// Points packs cost more the more points they hold; anything else costs 1.99.
	internal static int PriceInCents(string id)
	{
		string name = Name(id);
		int digits = 0;
		while (digits < name.Length && char.IsDigit(name[digits]))
		{
			digits++;
		}
		int points = digits > 0 ? int.Parse(name.Substring(0, digits)) : 0;
		return points == 0 ? 199 : points <= 5 ? 99 : points <= 15 ? 199 : points <= 25 ? 299 : points <= 50 ? 499 : 899;
	}
}
