using System.IO;
using System.Linq;
using UnityEngine;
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

	/// <summary>A prefs file holding the given "key=value" ints, separated by spaces.</summary>
	public static string Prefs(string prefs)
	{
		string file = TempPrefs();
		File.WriteAllLines(file, prefs.Split(' ').Where(p => p.Length > 0).Select(p => "i\t" + p.Replace("=", "\t")));
		return file;
	}

	/// <summary>Runs comma-separated steps (host commands, or a button name: a click and the frames of its
	/// press animation) and returns what they printed.</summary>
	public static string Do(HostRunner host, StringWriter output, string steps)
	{
		int from = output.ToString().Length;
		foreach (string step in steps.Split(',').Select(s => s.Trim()))
		{
			string line = step.Contains(' ') || step == "screen" ? step : "click " + step + "\nframes 12";
			foreach (string[] w in line.Split('\n').Select(l => l.Split(' ', 2)))
				if (!Engine.QuitRequested) host.Command(w[0], w.Length > 1 ? w[1] : "");
		}
		return output.ToString().Substring(from);
	}
}
