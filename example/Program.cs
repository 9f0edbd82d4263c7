// Does for a game what Unity does: puts ObvaNexBehaviour in the first scene, runs frames until the
// config has loaded, then reads the keys named on the command line.
using System;
using ObvaNex;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		var behaviour = new GameObject("ObvaNex").AddComponent<ObvaNexBehaviour>();
		behaviour.serverUrl = args[0];
		behaviour.appName = "example";
		behaviour.cacheHoursInterval = 24;
		behaviour.debugMode = true;

		bool loaded = false;
		Core.Instance.onCfgLoadCompete += () => loaded = true;
		Engine.Run(5, () => loaded);

		for (int i = 1; i < args.Length; i++)
			Console.WriteLine(args[i] + " = " + Core.Instance.GetCfgStr(args[i], "(none)"));
		Engine.Quit();
	}
}
