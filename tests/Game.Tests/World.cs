// What every test class shares: each test is a first start on a device of its own (app data in a new
// folder, signed in as user 100, no network), and leaves the settings as it found them.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public abstract class World : IDisposable
{
	static readonly string[] Vars = { "PERSISTENT_DATA_PATH", "HTTP_PROXY", "FB_USER_ID" };
	readonly string[] saved = Array.ConvertAll(Vars, Environment.GetEnvironmentVariable);
	readonly TextWriter err = Console.Error;
	protected readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	protected string App { get { return Path.Combine(Dir, "app"); } }
	protected StandInServer Server;

	protected World()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", App);
		Environment.SetEnvironmentVariable("FB_USER_ID", "100");
		Directory.CreateDirectory(Path.Combine(Dir, "server"));
		Restart();
	}

	public void Dispose()
	{
		if (Server != null) Server.Dispose();
		Player.Reset();
		Console.SetError(err);
		for (int i = 0; i < Vars.Length; i++) Environment.SetEnvironmentVariable(Vars[i], saved[i]);
		try { Directory.Delete(Dir, true); } catch (IOException) { }
	}

	// The process ends and starts anew: no objects, the game's lazily made stores gone.
	protected static void Restart()
	{
		Player.Reset();
		foreach (Type t in new[] { typeof(LeaderboardStorage), typeof(AvatarsStorage), typeof(saveController) })
			t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// The stand-in server (stubs/Server), its files in Dir/server, reached through HTTP_PROXY as the program reaches it.
	protected void Serve(string levels = null)
	{
		Server = new StandInServer { Port = 0, Levels = levels, Version = 7, Data = Path.Combine(Dir, "server") }.Start();
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + Server.Port);
	}

	protected void OnServer(string file, string json)
	{
		File.WriteAllText(Path.Combine(Dir, "server", file), json);
	}

	// The program's start: the preloader (checking for level updates) until it goes on to its first scene.
	protected static void Boot()
	{
		Views.Register();
		Player.Load("preloader");
		Until(() => Application.loadedLevelName != "preloader", "the start to leave the preloader");
	}

	// Frames run while HTTP answers arrive in real time.
	protected static void Until(Func<bool> done, string what)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(30);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
			Player.Step();
			Thread.Sleep(2);
		}
	}
}
