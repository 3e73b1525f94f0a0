// The host's part of the game, which the engine would play: it sets the data folder, registers the
// project's assets and a builder for each scene the run loads, loads the title and plays the run
// with scripted input, printing one line per step and the music playing in each scene.
// Usage: start [data folder]. With a folder named, one run: from the title through the first level
// (skipped when saved progress has it completed) to the level select, whose first marker then plays
// the level again. With none, a new temp folder and two runs: the first plays the level and
// saves, the second starts from that saved progress.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	const int FRAME_LIMIT = 60 * 120;
	static int frames;

	static int Main(string[] args)
	{
		string data = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "splitter-" + Guid.NewGuid().ToString("N")));
		int rc = Run(data);
		if (args.Length > 0 || rc != 0)
			return rc;
		Step("second run, same data folder");
		string self = Environment.ProcessPath;
		ProcessStartInfo again = new ProcessStartInfo(self);
		if (Path.GetFileNameWithoutExtension(self) == "dotnet")
			again.ArgumentList.Add(typeof(Program).Assembly.Location);
		again.ArgumentList.Add(data);
		using (Process p = Process.Start(again))
		{
			p.WaitForExit();
			return p.ExitCode;
		}
	}

	static int Run(string data)
	{
		EngineHost.Reset(data);
		Step("data folder " + data);
		Prefabs.Register();
		EngineHost.RegisterScene(Scenes.TITLE, TitleScene.Build);
		EngineHost.RegisterScene(Scenes.LEVELSIMPLEINTRO, LevelScene.Build);
		EngineHost.RegisterScene(Scenes.LEVEL_SELECT, LevelSelectScene.Build);

		SceneManager.LoadScene(Scenes.TITLE);
		if (!Until("title loaded", () => GameController.instance != null && GameController.instance.HasLevelStarted)
			|| !Music("title"))
			return 1;
		bool returning = GameModel.instance.HasCompletedLevel(Prefabs.FIRST);
		Step(returning ? "saved progress: level 1-1 completed" : "no saved progress");
		Frames(30);
		UnityEngine.Object.FindObjectOfType<TitleController>().playButton.GetComponent<tk2dUIItem>().SimulateClick();
		Step("play pressed");
		SplitManager title = GameController.instance.splitManager;
		for (int i = 0; i < 2; i++)
			if (!Until("title cut " + (i + 1) + " made", () => title.NumSplits > i))
				return 1;
			else
				Step("title cut " + (i + 1) + " split the terrain into " + title.GetSplit(i).createdMeshes.Count + " new pieces");
		if (!returning && !PlayFirstLevel())
			return 1;

		if (!Until("level select opened", () => LevelSelectController.instance != null && LevelSelectController.instance.HasStarted)
			|| !Until("level select ready for input", () => LevelSelectController.instance.inputSystem.InputEnabled)
			|| !Music("level select"))
			return 1;
		LevelMarker first = LevelSelectController.instance.firstLevel;
		foreach (LevelMarker marker in first.planet.levelMarkers)
			Step("level " + marker.displayName + " shown " + marker.status);
		bool done = first.status == LevelMarker.Status.Completed;
		Step(done ? "first level shown completed" : "first level NOT shown completed");
		if (done)
		{
			// Touch the first level's marker: the level select plays that level.
			first.visuals.uiItem.SimulateClick();
			done = Until("first level loaded again from the level select", () => SceneManager.GetActiveScene().name == Scenes.LEVELSIMPLEINTRO
				&& GameController.instance != null && GameController.instance.HasLevelStarted) && Music("the level");
		}
		Step("done after " + frames + " frames, " + EngineHost.exceptions.Count + " script exceptions");
		return done ? 0 : 1;
	}

	static bool PlayFirstLevel()
	{
		if (!Until("first level loaded", () => SceneManager.GetActiveScene().name == Scenes.LEVELSIMPLEINTRO && GameController.instance != null)
			|| !Until("level started, input on", () => GameController.instance.HasLevelStarted && GameController.instance.inputSystem.inputEnabled)
			|| !Music("the level"))
			return false;
		GameController game = GameController.instance;
		Drag(new Vector2(0f, 7f), new Vector2(0f, -5f), 20);
		if (!Until("split made along the gap", () => game.splitManager.NumSplits == 1))
			return false;
		// Grab the high ledge's side and slide it down along the split until the ledges meet.
		Vector2 touch = new Vector2(5f, 6f);
		Touch(touch, TouchPhase.Began);
		while (!game.splitManager.input.IsShifting && frames < FRAME_LIMIT)
			Touch(touch += new Vector2(0f, -0.1f), TouchPhase.Moved);
		float target = touch.y - (LevelScene.HIGH - LevelScene.LOW) * 0.5f;
		while (touch.y > target)
			Touch(touch = new Vector2(touch.x, Mathf.Max(target, touch.y - 0.1f)), TouchPhase.Moved);
		Frames(10);
		Touch(touch, TouchPhase.Ended);
		Step("slid the split by " + game.splitManager.CurrentSplit.ShiftDistance.ToString("0.00"));
		if (!Until("critter home in the spaceship", () => game.numCrittersHome >= game.numCritters)
			|| !Until("level won", () => game.winning))
			return false;
		string save = UserProfile.instance.savePath;
		if (!Until("left the level", () => GameController.instance == null))
			return false;
		Step(File.Exists(save) ? "progress saved to " + save : "progress NOT saved");
		return true;
	}

	static void Touch(Vector2 world, TouchPhase phase)
	{
		Vector3 screen = GameController.instance.gameCamera.WorldToScreenPoint(world);
		EngineHost.SetTouches(new UnityEngine.Touch { fingerId = 0, position = screen, phase = phase });
		Frames(1);
	}

	static void Drag(Vector2 from, Vector2 to, int steps)
	{
		Touch(from, TouchPhase.Began);
		for (int i = 1; i <= steps; i++)
			Touch(from + (to - from) * ((float)i / steps), TouchPhase.Moved);
		Touch(to, TouchPhase.Ended);
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++, frames++)
			EngineHost.Frame();
	}

	// Waits until the game's TatMusic plays: the track it has set, and the clips of its voices on the music bus.
	static bool Music(string scene)
	{
		string clips = "";
		return Until("music in " + scene, () =>
		{
			clips = "";
			foreach (TatChildController voice in UnityEngine.Object.FindObjectsOfType<TatChildController>())
				if (voice.source.isPlaying && voice.source.outputAudioMixerGroup == TatManager.Instance.config.music)
					clips += " " + voice.source.clip.name;
			return clips != "";
		}, () => ": " + TatMusic.Instance.currentLevel + ", playing" + clips);
	}

	static bool Until(string step, Func<bool> done, Func<string> more = null)
	{
		while (!done())
		{
			if (frames >= FRAME_LIMIT)
			{
				Step("TIMEOUT after " + frames + " frames waiting for: " + step);
				return false;
			}
			Frames(1);
		}
		Step(more == null ? step : step + more());
		return true;
	}

	static void Step(string text)
	{
		Console.WriteLine("step: [frame " + frames + "] " + text);
	}
}
