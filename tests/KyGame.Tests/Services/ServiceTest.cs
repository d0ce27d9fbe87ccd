using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace KyGame.Tests;

/// <summary>
/// Base of the service tests: the stand-in server (stubs/Servers) on a free port of 127.0.0.1, serving stage
/// bundles from BundleDir, with KYGAME_SERVER pointing every WWW at it, the saved data reloaded from the test's
/// empty prefs, and the scene helpers (for the activation screen).
/// </summary>
public abstract class ServiceTest : SceneTest, IDisposable
{
	protected readonly StandInServer Server;
	protected readonly string BundleDir;

	protected ServiceTest()
	{
		BundleDir = Path.Combine(TempDir, "bundles");
		int port = FreePort();
		Server = new StandInServer(port, BundleDir);
		Server.Start();
		Environment.SetEnvironmentVariable("KYGAME_SERVER", "http://127.0.0.1:" + port);
		KySaveData.Load();
	}

	/// <summary>A port of 127.0.0.1 that nothing listens on.</summary>
	protected static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>Runs frames until done() holds; fails after ten seconds.</summary>
	protected static void Until(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
			Engine.Step(1f / 60f);
			Thread.Sleep(5);
		}
	}

	public new void Dispose()
	{
		Environment.SetEnvironmentVariable("KYGAME_SERVER", null);
		Server.Stop();
		base.Dispose();
	}
}
