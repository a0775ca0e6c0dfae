// The host's start: dotnet run --project example -- SCENE [--development], then commands on standard input.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = args.FirstOrDefault(a => !a.StartsWith("--"));
		if (scene == null) {
			Console.WriteLine("usage: dotnet run --project example -- SCENE [--development]   (TopMenu, sc1-sc4, sc5, scrand)");
			return 2;
		}
		Debug.isDebugBuild = args.Contains("--development");
		Host.RegisterScenes();
		Engine.LoadScene(scene);
		string line;
		while ((line = Console.ReadLine()) != null && Host.Run(line)) { }
		return 0;
	}
}
