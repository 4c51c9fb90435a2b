// Test helpers: a fresh engine for each test, and time run through the engine's real frame loop.
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests;

public abstract class World : IDisposable
{
	protected World()
	{
		Engine.Reset();
		Engine.FrameStep = 1f / 60f;
	}

	public virtual void Dispose() { Engine.Reset(); }

	protected static void Run(float seconds)
	{
		for (int i = (int)Math.Ceiling(seconds / Engine.FrameStep); i > 0; i--) Engine.Frame();
	}

	protected static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
}
