using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with a fresh engine world and its own data folder, as the host would.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		EngineHost.Reset(dataPath);
	}

	protected static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}

	// Adds a component and wires its fields, as a scene file holds them.
	protected static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		T c = go.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	// The audio manager prefab as the game keeps it: TatManager with its config, the voice pool (voices are
	// AudioSources with filters) and the bus fader.
	protected static GameObject TatManagerPrefab(TatConfig config = null)
	{
		return EngineHost.Asset(() =>
		{
			GameObject voice = new GameObject("TatAudioChild");
			voice.AddComponent<AudioSource>().playOnAwake = false;
			voice.AddComponent<AudioLowPassFilter>();
			voice.AddComponent<AudioHighPassFilter>();
			voice.AddComponent<TatChildController>();
			GameObject go = new GameObject("TatManager");
			go.AddComponent<TatManager>().config = config ?? ScriptableObject.CreateInstance<TatConfig>();
			go.AddComponent<TatPoolHostController>().AudioChildPrefab = voice;
			go.AddComponent<TatGroupFader>();
			return go;
		});
	}

	public virtual void Dispose()
	{
		Assert.Empty(EngineHost.exceptions);
		EngineHost.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}
}
