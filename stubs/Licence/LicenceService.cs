// Stand-in for the licence service that ConditionalCompile.CheckSecurity asks: it always refuses.
using System;

public static class LicenceService
{
	public static void Check(Action<bool> onChecked)
	{
		onChecked(false);
	}
}
