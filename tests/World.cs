using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world with its own prefs folder; the engine's static state is shared.</summary>
public abstract class World : IDisposable
{
	protected readonly StringWriter output = new StringWriter();

	protected World()
	{
		Engine.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "runner-test-" + Guid.NewGuid().ToString("N"));
		Engine.Output = output.WriteLine;
		Debug.isDebugBuild = false;
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		typeof(UIController).GetNestedType("UserData", System.Reflection.BindingFlags.NonPublic).GetField("Id").SetValue(null, null);
	}

	public void Dispose()
	{
		Engine.Reset();
		Engine.Output = Console.WriteLine;
		if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
	}
}
