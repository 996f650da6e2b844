using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with its own data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "hh-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		EngineDriver.Reset();
	}

	public virtual void Dispose()
	{
		EngineDriver.Reset();
	}
}
