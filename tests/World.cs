/*
 * Gives every scene test a freshly reset engine, its own prefs folder under the temp path and
 * captured output, and offers a fixed-answer HTTP server. Tests run one at a time because they
 * share the engine's static state and GAME_SERVER_URL.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world with its own prefs folder; the engine's static state is shared.</summary>
public abstract class World : IDisposable
{
	/// <summary>
	/// Collects every line the engine writes, so tests can count the sound, scene and address
	/// lines.
	/// </summary>
	protected readonly StringWriter output = new StringWriter();

	protected World()
	{
		Engine.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "runner-test-" + Guid.NewGuid().ToString("N"));
		Engine.Output = output.WriteLine;
		Debug.isDebugBuild = false;
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		// UserData is not public, so its Id is cleared through reflection; otherwise a user from
		// an earlier test would carry over.
		typeof(UIController).GetNestedType("UserData", System.Reflection.BindingFlags.NonPublic).GetField("Id").SetValue(null, null);
	}

	public void Dispose()
	{
		Engine.Reset();
		Engine.Output = Console.WriteLine;
		if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
	}
}

/// <summary>A server of the test's own, set as GAME_SERVER_URL: each path under runner_2016/ answers what `answers` holds ("NG" when nothing).</summary>
public class FakeServer
{
	public readonly ConcurrentDictionary<string, string> answers = new ConcurrentDictionary<string, string>();
	readonly HttpListener listener = new HttpListener();

	public FakeServer()
	{
		// Binding port 0 yields a free loopback port, which is freed again for the HttpListener.
		var t = new TcpListener(IPAddress.Loopback, 0);
		t.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port;
		t.Stop();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		new Thread(() => {
			while (true) {
				HttpListenerContext c;
				// Closing the listener in Stop makes GetContext throw, and that ends this thread.
				try { c = listener.GetContext(); } catch (Exception) { return; }
				new StreamReader(c.Request.InputStream).ReadToEnd();
				// The key for /runner_2016/c_my_rank/ranking_list is c_my_rank/ranking_list.
				answers.TryGetValue(c.Request.Url.AbsolutePath.Replace("/runner_2016/", ""), out string a);
				c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(a ?? "NG"));
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
	}

	public void Stop() => listener.Close();
}
