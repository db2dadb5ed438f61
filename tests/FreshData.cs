using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A test on an empty data folder (PERSISTENT_DATA_PATH) and a reset engine; both are put back after
/// it. The game server's clock starts at 01:00 UTC, outside the hot-time hours, whatever the time of
/// the run.
/// </summary>
public abstract class FreshData : IDisposable
{
	readonly string oldPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
	readonly string path = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));

	protected FreshData() {
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", path);
		Environment.SetEnvironmentVariable("GAME_SERVER_TIME", "1797210000");
		Engine.Reset();
	}

	public virtual void Dispose() {
		Engine.Reset();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", oldPath);
		if (Directory.Exists(path))
			Directory.Delete(path, true);
	}
}
