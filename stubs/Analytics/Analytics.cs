// Stand-in for the analytics plug-in: events and page views go nowhere.
public static class Analytics
{
	public static void logEvent(string category, string action, string label) { }
	public static void logEvent(string category, string action, string label, string value, int count) { }
	public static void logEvent(string category, string action, string label, string value, string detail, int count) { }
	public static void logPageView(string page, string title) { }
}
