/*
 * Runs one level scene from load to exit, and the title screen in a reduced form. The static
 * PlayLevel methods write levelConfig before a scene loads, and the new scene's instance reads it
 * in Start. StartSequence then keeps input locked through the transition card, an optional camera
 * pan and any tutorial, and ends by calling LevelStart to release the critters. Critters report
 * back through CritterWentHome and CritterDied, which start the win or lose sequence. The win
 * sequence picks a destination in WinLevelExit, and the lose sequence reloads the scene with
 * isRetry set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	public AudioClip lastTrack;

	public int numCritters;
	public int numCrittersDead;
	public int numCrittersHome;

	/// <summary>
	/// Static, so it outlives scene loads. SetConfigData and RestartLevel write it before a scene
	/// loads, and the next scene's instance reads it.
	/// </summary>
	public static LevelConfig levelConfig;

	public struct LevelConfig
	{
		public string sceneName;
		public string levelID;
		public LevelData levelData;
		public bool hasCompletedBefore;
		public bool isRetry;
		public PlanetData planet;
	}

	public LevelSettings levelSettings;

	public tk2dTextMesh levelTitle;
	public Transform uiCenterAnchor;

	public CameraController cameraController;
	public InputSystem inputSystem;
	public ColliderQuerySystem colliderQuerySystem;
	public ColliderQuerySystem boundsQuerySystem;

	public bool isTitle;

	public bool tutorialRunning;
	public bool introSequenceRunning;

	public bool keepInputLocked;

	public PanStart panStart;
	public CameraStart camStart;
	/// <summary>
	/// The camera position after camStart is applied. It is saved before the camera jumps to
	/// panStart, so PanTween can carry the camera back here.
	/// </summary>
	Vector3 camOrigPos;
	public TweenSettings panStartTween;

	public tk2dUIItem hintButton;

	[System.NonSerialized]
	public CritterExitArea exitArea;
	[System.NonSerialized]
	public Spaceship spaceship;

	[System.NonSerialized]
	public CritterTracker critterTracker;

	[System.NonSerialized]
	public bool disableCritterTracker = false;

	public CameraButton cameraButton;

	public SuperSimpleTweenSettings titleAlphaTween;

	/// <summary>
	/// Set by the first LevelStart call; later calls return early, so the critters are started once
	/// per scene.
	/// </summary>
	bool _levelStarted;

	public static GameController instance;

	public Camera uiCamera;
	public Camera gameCamera;
	public DrunkMovement cameraDrunkMovement;

	public tk2dCamera gameCamera2D;
	public FollowTarget gameCameraFollower;

	public SplitManager splitManager;

	public ObjectPool bulletPool;
	public ObjectPool explosionPool;

	[System.NonSerialized]
	public bool winning;
	/// <summary>
	/// Set in WinSequence and checked in OnDestroy, so the profile is saved when a won scene is
	/// torn down.
	/// </summary>
	bool saveProfileOnExit;

	/// <summary>
	/// When set, WinSequence runs this coroutine instead of the camera, unsplit and takeoff steps,
	/// and then stops without starting FadeoutWinSequence itself.
	/// </summary>
	public System.Func<IEnumerator> alternateWinSequence;

	/// <summary>
	/// Lets FadeoutWinSequence run its body only once.
	/// </summary>
	bool _winFadingOut = false;

	[System.NonSerialized]
	public bool disableDeathSequence;

	[System.NonSerialized]
	public bool losing;

	// PAUSE
	public GameObject pausePrefab;
	GameObject pauseObject;
	public GameObject pauseButton;

	[System.NonSerialized]
	public bool isPaused;

	public float shiftTutorialThreshold = 0.1f;

	/// <summary>
	/// Captured when pausing and restored when unpausing, so input or an undo button that was
	/// already off before the pause stays off afterwards.
	/// </summary>
	bool wasInputEnabledOnPause;
	bool wasUndoButtonDisabledOnPause;


	[System.NonSerialized]
	public bool enableCameraControllerOnStartup = true;

	[System.NonSerialized]
	public bool enableInputOnStartup = true;

	[System.NonSerialized]
	public bool pauseButtonActive = true;	// Fades to false when not visible

	// Setting up custom UI
	public List<GameObject> customUIdisableList;

	/// <summary>
	/// Fills every levelConfig field from one LevelData. levelData and planet are looked up again
	/// through Globals by ID. hasCompletedBefore is read now, before any win in the coming scene,
	/// and isRetry is cleared so a fresh load is never treated as a retry.
	/// </summary>
	static void SetConfigData(LevelData data)
	{
		if (data == null)
		{
			Debug.LogWarning("Null level config data. Might need to rebuild the level select data.");
		}
		levelConfig.sceneName = data.sceneName;
		levelConfig.levelID = data.levelID;
		levelConfig.levelData = Globals.instance.GetLevelDataByID(data.levelID);
		levelConfig.hasCompletedBefore = GameModel.instance.HasCompletedLevel(data.levelID);
		levelConfig.isRetry = false;
		levelConfig.planet = Globals.instance.GetPlanetByID(data.planetID);
	}

	public static void PlayLevel(LevelData data)
	{
		SetConfigData(data);
		UnityEngine.SceneManagement.SceneManager.LoadScene(data.sceneName);
	}

	public static void PlayLevelAdditive(LevelData data)
	{
		SetConfigData(data);
		UnityEngine.SceneManagement.SceneManager.LoadScene(data.sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	/// <summary>
	/// The config is set now, but because allowSceneActivation is false the scene does not activate
	/// until the caller sets it to true on the returned operation.
	/// </summary>
	public static AsyncOperation PlayLevelASync(LevelData data)
	{
		SetConfigData(data);
		var op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(data.sceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
		op.allowSceneActivation = false;
		return op;
	}

	/// <summary>
	/// Only isRetry changes, so the rest of levelConfig carries over to the reloaded scene. With
	/// isRetry true, Start and StartSequence skip the pan and the spaceship start sequence.
	/// </summary>
	public static void RestartLevel()
	{
		levelConfig.isRetry = true;
		UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
	}

	public bool IsRetry { get { return levelConfig.isRetry; } }

	public PlanetData CurrentPlanet { get { return levelConfig.planet; } }

	/// <summary>
	/// Publishes the instance and clears the global pools left over from the previous scene. The
	/// pause button is hidden at once, because a duration of 0 snaps its scale to zero.
	/// </summary>
	void Awake()
	{
		instance = this;

		TransitionCard.nextPanCamera = gameCamera;

		AudioLibrary.EnsureTatSetup();

		if (this.hintButton != null)
		{
			this.hintButton.gameObject.SetActive(false);
		}

		ArrayConversionUtil.InitCache();
		GlobalPools.InitMeshBuilders();
		GlobalPools.ClearPools();

		FadeOutPauseButton(0);

		ApplicationPauseHack();
	}

	void Start()
	{
		SetupCustomDebugUtils();

		if (!this.isTitle)
		{
			// ignore player touches during the full level start.
			// SHOULD BE OK SINCE PEOPLE CAN GO BACK TO THE LEVEL SELECT. just don't do anything now!
			// not ideal...
			this.introSequenceRunning = true;

			if (this.spaceship != null)
				this.spaceship.LevelLoaded(this.IsRetry);

			// camStart places the camera first. On a non-retry, panStart then moves it, keeping
			// the original z so the depth is unchanged.
			if (this.camStart != null)
				this.gameCamera.transform.position = this.camStart.GetPosition(this.gameCamera.gameObject);

			if (this.panStart != null && !IsRetry)
			{
				camOrigPos = this.gameCamera.transform.position;
				this.gameCamera.transform.position = this.panStart.transform.position.SetZ(camOrigPos.z);
			}
		}

		if (GameModel.instance.BatterySaver)
		{
			Application.targetFrameRate = 30;
		}
		else
		{
			Application.targetFrameRate = 60;
		}

		MouseCursorUtil.EnsureInstance();

		if (this.isTitle)
		{
			TitleStart();
		}
		else
		{
			// CritterWentHome compares numCrittersHome against this count of registered friendly
			// critters.
			this.numCritters = ObjectRegistry.friendlyCritters.Count;

			var currentLevelSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

			// When the scene was opened without PlayLevel, the config names some other scene. The
			// level data is then looked up by the current scene name; if nothing matches, the old
			// config stays.
			if (levelConfig.sceneName != currentLevelSceneName)
			{
				// this possibly means the planet testing scene
				// and would ideally be handled by the PlanetTester class
				// we should raise an alert somehow or send the level data there.
				// Or we could even mimic the regular level loading procedure, just remove StartSequence()
				// and LevelStart() from here.
				var dummyLevelData = Globals.instance.GetLevelDataBySceneName(currentLevelSceneName);
				if (dummyLevelData != null)
				{
					SetConfigData(dummyLevelData);
				}
			}

			StartCoroutine(this.StartSequence());
			AudioStartup();

			if (this.levelSettings == null)
			{
				this.levelSettings = FindObjectOfType<LevelSettings>();
			}

			if (Analytics.gua != null)
			{
				if (!this.isTitle)
				{
					if (levelConfig.levelData != null)
					{
						Analytics.changeScreen(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
						AnalyticsTracker.StartLevel(levelConfig.levelData, levelConfig.hasCompletedBefore);
					}
				}
			}
		}
	}

	private void TitleStart()
	{
		this.splitManager.input.enabled = false;
		this.cameraController.enabled = false;

		AudioStartup();

		StartCoroutine(this.TitleStartSequence());
	}

	private void AudioStartup()
	{
		if (SceneAudio.instance != null)
			SceneAudio.instance.Startup();
	}

	private void AudioFadeOut(bool fadeMusic)
	{
		SceneAudio.instance.FadeOut(fadeMusic);
	}

	/// <summary>
	/// Player input, split input and camera control stay off until the intro finishes. The steps
	/// run in this order: wait for the card, start the spaceship, wait for the card to close, pan,
	/// re-enable input, optionally wait one second, wait for the tutorial, then call LevelStart.
	/// </summary>
	private IEnumerator StartSequence()
	{
		this.splitManager.input.enabled = false;
		this.cameraController.enabled = false;
		this.inputSystem.SetEnabled(false, true); // if there is a delay at the start of the level, so user can't touch anything


		if (TransitionCard.isRunning)
		{
			while (!TransitionCard.transitionStartReady)
			{
				yield return null;
			}
		}

		if (this.spaceship != null && !IsRetry)
		{
			this.spaceship.LevelStartSequence();
		}

		// ON LEVEL START
		if (RecordingUtil.OnLevelStart())
		{
			// This extra half second happens only when RecordingUtil.OnLevelStart returns true.
			yield return new WaitForSeconds(0.5f);
		}

		if (TransitionCard.isRunning)
		{
			while (TransitionCard.isRunning)
			{
				yield return null;
			}
		}

		if (this.panStart != null && !IsRetry)
		{
			yield return new WaitForSeconds(1.0f);
			yield return StartCoroutine(this.panStart.PanTween(this.camOrigPos, this.gameCamera));
		}

		// When enableInputOnStartup is false, input stays locked, and nothing later in this method
		// turns it back on.
		if (this.enableInputOnStartup)
		{
			inputSystem.SetEnabled(true, true);
			this.splitManager.input.enabled = true;

			FadeInPauseButton(0.5f);
		}

		this.cameraController.enabled = this.enableCameraControllerOnStartup;
		// The one-second wait happens only when there was no pan, no tutorial is running and this
		// is not a retry. A retry therefore skips both the pan and the wait.
		if (this.panStart == null || this.IsRetry)
		{
			if (!this.tutorialRunning)
			{
				if (!IsRetry)
				{
					yield return new WaitForSeconds(1);
				}
			}
		}

		this.introSequenceRunning = false;

		// introSequenceRunning is already false at this point, but LevelStart still waits for the
		// tutorial to end.
		while (tutorialRunning)
		{
			yield return null;
		}

		FadeInPauseButton(0.5f);

		LevelStart();
	}

	/// <summary>
	/// On the title screen, the critters start after three frames.
	/// </summary>
	private IEnumerator TitleStartSequence()
	{
		yield return null;
		yield return null;
		yield return null;

		LevelStart();
	}

	public bool HasLevelStarted { get { return _levelStarted; } }

	/// <summary>
	/// Critters already in their levelStartState get that state's OnLevelStart; every other critter
	/// gets BeginLevel.
	/// </summary>
	void LevelStart()
	{
		if (_levelStarted)
		{
			return;
		}

		_levelStarted = true;

		foreach (var dude in ObjectRegistry.allCritters)
		{
			if (dude.currentState == dude.levelStartState)
			{
				dude.levelStartState.OnLevelStart();
			}
			else
			{
				dude.BeginLevel();
			}
		}
	}

	/// <summary>
	/// Time.timeScale is static and survives a scene change, so a pause (0) would otherwise carry
	/// into the next scene. The static mesh lists and the registry are cleared for the same reason.
	/// </summary>
	void OnDestroy()
	{
		Time.timeScale = 1;
		ResetStaticWorldState();

		RecordingUtil.OnLevelExit();

		if (this.saveProfileOnExit)
		{
			// if coming back from win, save the profile now.
			GameModel.instance.ForceSave();
		}
	}

	void Update()
	{
		if (this.isTitle)
		{
			return;
		}
	}

	void ResetStaticWorldState()
	{
		SplittableMesh.dynamicMeshList.Clear();
		SplittableMesh.meshList.Clear();
		ObjectRegistry.Cleanup();
	}

	/// <summary>
	/// Example: with 5 critters, the fifth call starts WinSequence and passes in the exit area and
	/// the last critter.
	/// </summary>
	public void CritterWentHome(WalkyDude dude, CritterExitArea exitArea)
	{
		this.numCrittersHome++;
		if (this.numCrittersHome >= this.numCritters)
		{
			StartCoroutine(this.WinSequence(exitArea, dude));
		}
	}

	/// <summary>
	/// Shared by the win and lose paths. It turns off touch input, fades out the hint button, and
	/// disables the split input and camera controller so the end sequences can move the camera.
	/// </summary>
	void LevelEndDisableUI()
	{
		inputSystem.SetEnabled(false, true); //disable player touch input
		if (hintButton != null)
		{
			hintButton.gameObject.FadeOutSprites(0.5f, GoEaseType.ExpoOut);
			hintButton.enabled = false;
		}
		cameraController.isPanning = true; //disable player camera influence
		splitManager.input.OnWinLoseLevel(); //turn off the unsplit button with a fade

		splitManager.input.enabled = false;	// critical here is camera, will allow winning execution to continue.
		cameraController.enabled = false; // also critical to disable other input areas to allow alternate camera control.
	}

	/// <summary>
	/// The level is recorded as complete and the save is flagged before any animation, so OnDestroy
	/// still saves if the scene is left mid-sequence. On the default path, the camera tweens toward
	/// the spaceship's takeoff point and its field of view tweens to minFoV. Meanwhile all meshes
	/// unsplit over 2 seconds, then cameraDrunkMovement starts, the ship takes off and
	/// FadeoutWinSequence runs.
	/// </summary>
	IEnumerator WinSequence(CritterExitArea exitArea, WalkyDude lastCritter)
	{
		// JUST DO IT NOW.
		GameModel.instance.CompleteLevel(levelConfig.levelID, false);
		saveProfileOnExit = true;
		AnalyticsTracker.OnWinLevel();
		FadeOutPauseButton(0.5f);

		winning = true;

		LevelEndDisableUI();

		if (alternateWinSequence != null)
		{
			yield return StartCoroutine(alternateWinSequence());
			yield break;
		}

		var cameraWorldObj = gameCamera.GetComponent<WorldObject>();
		cameraWorldObj.enabled = false;
		cameraWorldObj.radius = 0.01f;
		cameraWorldObj.skipOnManualShift = false;

		// Three things are happening here
		// camera.Goto - tweens the camera back
		// splitManager.UnsplitAllSequence - reformulates all meshes into a single one again
		// spaceship.TakeoffSequence - spaceship flies off

		yield return new WaitForSeconds(0.5f);

		AbstractGoTween camTween = this.cameraController.Goto(this.spaceship.splittableMesh.unsplitPosition + this.spaceship.takeoffPointOne.localPosition, 1f);

		Go.to(cameraController.cam, 1f, Go.GetConfig.floatProp("fieldOfView", this.cameraController.minFoV));

		yield return StartCoroutine(splitManager.UnsplitAllSequence(2f));

		// The 1-second camera tween runs alongside the 2-second unsplit, so this loop waits only
		// if the tween is still running.
		while (camTween.state == GoTweenState.Running)
		{
			yield return null;
		}

		this.cameraDrunkMovement.begin(1f, 1f);

		yield return StartCoroutine(spaceship.TakeoffSequence());

		yield return StartCoroutine(FadeoutWinSequence());
	}

	/// <summary>
	/// The colliders are disabled first so the button cannot be pressed while it shrinks. A
	/// duration of 0 or less snaps the scale to zero, while any positive duration gives the same
	/// 0.25-second tween. The camera button is hidden either way.
	/// </summary>
	public void FadeOutPauseButton(float duration = 0.5f)
	{
		if (pauseButton == null)
		{
			return;
		}

		pauseButtonActive = false;

		foreach (var col in pauseButton.GetComponentsInChildren<Collider2D>())
		{
			col.enabled = false;
		}

		Go.killAllTweensWithTarget(this.pauseButton.transform);
		if (duration <= 0)
		{
			this.pauseButton.transform.localScale = Vector3.zero;
		}
		else
		{
			this.pauseButton.transform.TweenLocalScale(0, 0.25f, GoEaseType.SineIn);
		}

		cameraButton.Hide();
	}

	/// <summary>
	/// Running scale tweens are killed first so an unfinished fade-out cannot fight this one. The
	/// tween is always 0.5 seconds to scale 1, whatever duration is passed.
	/// </summary>
	public void FadeInPauseButton(float duration = 0.5f)
	{
		if (this.pauseButton == null)
		{
			return;
		}

		pauseButtonActive = true;

		Go.killAllTweensWithTarget(this.pauseButton.transform);

		this.pauseButton.transform.TweenLocalScale(1, 0.5f, GoEaseType.BackOut);

		foreach (var col in pauseButton.GetComponentsInChildren<Collider2D>())
		{
			col.enabled = true;
		}
	}

	public IEnumerator FadeoutWinSequence()
	{
		if (this._winFadingOut)
		{
			yield break;
		}

		this._winFadingOut = true;

		AudioLibrary.sfx(AudioLibrary.instance.levelWin);
		// Asks for the music to fade only when the level will not auto-advance.
		AudioFadeOut(!WillAutoAdvance);

		Time.timeScale = 1;

		// INFORM RECORDING - WIN
		RecordingUtil.OnLevelWin();

		AnalyticsTracker.OnExitLevel();

		WinLevelExit(); // hands off control to the progression controller
	}

	/// <summary>
	/// Checks in order: the exit-to-level-select flag, missing level data, bonus type, exactly one
	/// link, and a linked level that exists on the same planet. Only after all of these can
	/// forceAutoAdvance return true; without it, an already completed next level stops the advance.
	/// Example: one link to an uncompleted level on the same planet returns true.
	/// </summary>
	public bool WillAutoAdvance
	{
		get
		{
			// this flag disables auto advancement.
			if (Globals.instance.alwaysExitToLevelSelect)
			{
				return false;
			}

			if (levelConfig.levelData == null)
			{
				return false;
			}

			// bonus levels dont auto advance
			if (levelConfig.levelData.type == LevelData.LevelType.Bonus)
			{
				return false;
			}

			// only auto advance 1 link levels
			var numLinks = levelConfig.levelData.links.Length;
			if (numLinks != 1)
			{
				return false;
			}

			// if the next link is for a different planet, or is not found,
			// then dont auto advance.
			var nextLinkLevel = Globals.instance.GetLevelDataByID(NextLevelID);
			if (nextLinkLevel != null)
			{
				if (nextLinkLevel.planetID != levelConfig.planet.id)
				{
					Debug.Log("next planet is diff");
					return false;
				}
			}
			else
			{
				return false;
			}

			// this flag forces auto advancement
			if (Globals.instance.forceAutoAdvance)
			{
				return true;
			}

			// if the next level is already completed, dont adv.
			// taking into account force flag at top
			if (GameModel.instance.HasCompletedLevel(NextLevelID))
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// The current level's first link, or null when there is no level data or no links.
	/// </summary>
	private string NextLevelID
	{
		get
		{
			if (levelConfig.levelData != null && levelConfig.levelData.links.Length > 0)
			{
				return levelConfig.levelData.links[0];
			}
			return null;
		}
	}

	/// <summary>
	/// Priority order: the last level shows the ending, then auto-advance, then level select for
	/// replays, then the progression screen for a first completion. hasCompletedBefore was read at
	/// load, so it reflects the state before this win.
	/// </summary>
	void WinLevelExit()
	{
		var lastLevel = levelConfig.levelID == Globals.instance.GetLastLevelID();

		if (lastLevel)
		{
			WinLevelExit_ShowEnding();
			return;
		}

		var autoAdvance = WillAutoAdvance;

		if (autoAdvance)
		{
			WinLevelExit_AutoAdvance();
			return;
		}

		if (levelConfig.hasCompletedBefore)
		{
			WinLevelExit_ExitToLevelSelect();
		}
		else
		{
			WinLevelExit_ShowProgression();
		}
	}

	void WinLevelExit_ShowEnding()
	{
		TransitionCard.ExitLevel(null, this.gameCamera, () =>
		{
			LevelSelectController.LoadAndShowEnding(true);
		});
	}

	void WinLevelExit_AutoAdvance()
	{
		// The flag is set inside the callback, before PlayLevel writes the next level into
		// levelConfig and loads it.
		TransitionCard.LevelToLevel(levelConfig.levelData, this.gameCamera, delegate
		{
			Spaceship.flyOffAnyways = true;
			PlayLevel(Globals.instance.GetLevelDataByID(NextLevelID));
		});
	}

	void WinLevelExit_ShowProgression()
	{
		TransitionCard.ExitLevel(levelConfig.levelData, this.gameCamera, delegate
		{
			LevelSelectController.LoadForLevelProgression(levelConfig.levelID, false);
		});
	}

	void WinLevelExit_ExitToLevelSelect()
	{
		TransitionCard.ExitLevel(levelConfig.levelData, this.gameCamera, () =>
		{
			LevelSelectController.LoadForExitLevel(levelConfig.levelID, false);
		});
	}

	/// <summary>
	/// Ignored on the title screen and while disableDeathSequence is set. The losing flag lets only
	/// the first death start LoseSequence.
	/// </summary>
	public void CritterDied(WalkyDude dude)
	{
		if (isTitle)
		{
			return;
		}

		if (this.disableDeathSequence)
		{
			return;
		}

		if (this.losing == false)
		{
			losing = true;
			StartCoroutine(this.LoseSequence(dude));
		}
	}

	IEnumerator LoseSequence(WalkyDude dude)
	{
		LevelEndDisableUI();
		// The camera moves to the dead critter over 0.5 seconds, and the scene is reloaded after 2
		// seconds.
		cameraController.FreezeAndGoto(dude.transform.position, 0.5f); //move camera to the critter that died

		yield return new WaitForSeconds(2);

		RecordingUtil.OnLevelFail();

		RestartSequence();
	}

	public void RestartSequence()
	{
		// Passes false for fadeMusic; RestartLevel then runs from the transition card's callback
		// with isRetry set.
		AudioFadeOut(false);

		TransitionCard.RestartLevel(levelConfig.levelData, this.gameCamera, () =>
		{
			RestartLevel();
		});
	}

	public void ExitLevel(System.Action callback, bool sendExitAnalytics = true, bool isMothership = false)
	{
		if (sendExitAnalytics) AnalyticsTracker.OnExitLevel();

		AudioFadeOut(true);

		// isMothership chooses TransitionCard.Basic instead of the level exit transition; both are
		// given the callback.
		if (isMothership)
		{
			TransitionCard.Basic(callback);
		}
		else
		{
			TransitionCard.ExitLevel(levelConfig.levelData, this.gameCamera, callback);
		}
	}

	public void SetPaused(bool val)
	{
		// Repeated calls with the same value return early, so the input state saved below is never
		// overwritten by a second pause.
		if (isPaused == val)
		{
			return;
		}

		isPaused = val;

		// kill all slowdowns.
		SlowdownUtil.Kill();

		// pause / unpause time
		Time.timeScale = isPaused ? 0 : 1;

		// create pause screen
		if (isPaused)
		{
			// The pause screen is created once under the UI center anchor and reused on later
			// pauses. Unpausing calls its PauseScreen.Close.
			if (pauseObject == null)
			{
				pauseObject = GameObject.Instantiate(this.pausePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				pauseObject.transform.parent = this.uiCenterAnchor;
				pauseObject.transform.localPosition = Vector3.zero;
			}
			pauseObject.SetActive(isPaused);
		}
		// execute unpause events
		else if (pauseObject != null)
		{
			var pauseScreen = pauseObject.GetComponent<PauseScreen>();
			if (pauseScreen != null)
			{
				pauseScreen.Close();
			}
		}

		// lock / unlock input
		// undo button is sometimes locked, so still explicitly lock it.
		// because unlike split button it can be locked by other things (paused state !=disable)

		if (isPaused)
		{
			this.wasInputEnabledOnPause = this.inputSystem.inputEnabled;
			this.wasUndoButtonDisabledOnPause = this.splitManager.input.undoButton.Disabled;

			this.inputSystem.SetEnabled(false, true);
			this.splitManager.input.undoButton.Disabled = true;
		}
		else
		{
			this.inputSystem.SetEnabled(this.wasInputEnabledOnPause, true);
			this.splitManager.input.undoButton.Disabled = this.wasUndoButtonDisabledOnPause;
		}
	}

	public void OnPressIgnoreEvent()
	{
		inputSystem.preventClick = true;
	}

	public void OnPressPause()
	{
		inputSystem.preventClick = true;
	}

	/// <summary>
	/// All three button handlers set preventClick; only this one toggles the pause.
	/// </summary>
	public void OnClickPause()
	{
		inputSystem.preventClick = true;
		SetPaused(!isPaused);
	}

	public static void ApplicationPauseHack()
	{
		// Stores a time 4 seconds past the current Time.time. Awake calls this on every scene
		// start, and the field starts at -1.
		applicationPauseHack = Time.time + 4f;
	}

	void Destroy()
	{
		instance = null;
	}

	void SetupCustomDebugUtils()
	{
		// With disableInGameUI set, every object in customUIdisableList is deactivated at Start.
		if (Globals.instance.disableInGameUI)
		{
			foreach (var uiObject in customUIdisableList)
			{
				uiObject.SetActive(false);
			}
		}
	}

	public static float applicationPauseHack = -1f;
}
