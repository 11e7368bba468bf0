using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host in this process on a script of input commands and returns what it printed.</summary>
public static class HostRun
{
	public static string Run(string script, params string[] args)
	{
		var output = new StringWriter();
		new HostRunner(args, output).Run(new StringReader(script));
		return output.ToString();
	}

	public static string TempPrefs()
	{
		return Path.Combine(Path.GetTempPath(), "host-test-" + Path.GetRandomFileName() + ".prefs");
	}
}
