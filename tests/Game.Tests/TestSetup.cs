using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in keeps one world in static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
	// Saved data goes to a folder of this run's own, and web requests to a closed port on this
	// machine, unless a test points them elsewhere.
	[ModuleInitializer]
	internal static void Init()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:9");
	}
}
