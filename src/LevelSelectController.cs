/*
 * Runs the level-select map scene: static fields set by the Load helpers before the scene loads
 * choose which entry coroutine plays once the scene starts. Start collects the active planets and
 * sets every marker's status by walking the link graph from firstLevel. It then waits for
 * readyToStart and plays the chosen sequence, which turns input off while the camera animates and
 * on again at the end. Each frame afterwards, the planet nearest the camera within reveal range is
 * shown and the camera container's z is pulled toward it, while LateUpdate derives camera depth
 * from x and carries the camera along with an orbiting planet. Leaving the scene goes through
 * TransitionCard, after input is switched off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelSelectController : MonoBehaviour 
{
	/// <summary>
	/// Chosen entry animation. PlayStartSequence rewrites GotoCurrentLevel into GotoLevel, and
	/// Start rewrites it into BonusUnlock when the bonus controller needs an unlock; None leaves
	/// the camera where the scene put it.
	/// </summary>
	public enum EntrySequenceType
	{
		None,
		GotoLevel,
		ExitFromLevel,
		ProgressFromLevel,
		GameEnding,
		GotoMothership,
		GotoCurrentLevel,
		GameStart,
		BonusUnlock,
	}
	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy; UpdatePlanetVisibilities calls TweenCameraZ
	/// through it.
	/// </summary>
	public static LevelSelectController instance;

	//link prefabs
	public GameObject levelLinkPrefab;
	public GameObject planetaryLinkPrefab;

    /// <summary>
    /// StartSequence polls this once per frame and plays nothing until it is true; because it
    /// defaults to true, only code that sets it false delays the entry sequence.
    /// </summary>
    public static bool readyToStart = true;

	/// <summary>
	/// When set as the scene starts, TransitionCameraSequence copies this scene camera's position
	/// onto it for up to 20 frames and then clears it.
	/// </summary>
	public static Camera incomingTransitionCamera;

	public Camera UIoverlayCamera;
	public tk2dUICamera uiCamera;
	public tk2dUICamera ui2Camera;
	public CameraController cameraController;
	public Transform cameraContainer;

	public LevelSelectInputSystem inputSystem;
	public LevelSelectMothership mothership;

	public Transform planetLinkContainer;

	public EndingSequence introSequence;

	
	/// <summary>
	/// Filled by MakeLink with connectors whose two markers sit on different planets.
	/// </summary>
	[System.NonSerialized]
	public List<LevelMarkerConnector> interplanetaryLinks = new List<LevelMarkerConnector>();

	/// <summary>
	/// Filled once in StartSequence with active planets only; ClosestPlanet reads element 0, so it
	/// throws while this list is empty.
	/// </summary>
	[System.NonSerialized]
	public List<LevelSelectPlanet> planets = new List<LevelSelectPlanet>();

	/// <summary>
	/// Root of the status walk in UnlockNetworkNodes, target of the game-start sequence, and the
	/// fallback when an exit target cannot be found.
	/// </summary>
	public LevelMarker firstLevel;
	public LevelMarker lastLevel;

	public GameObject shareVideoButton;
	public GameObject settingsButton;

	public LevelSelectBonusController bonusController;
	public Transform bonusPlanetContainer;


	/// <summary>
	/// Awake destroys this listener once and nulls the field, so a later load does not try to
	/// destroy it again.
	/// </summary>
	public static AudioListener listenerToDestroy;

	public static bool hasVisited = false;

	/// <summary>
	/// Update and LateUpdate do nothing until StartSequence has launched the entry sequence and set
	/// this.
	/// </summary>
	private bool _isStarted = false;

	public LevelSelectSequenceTest testSequence;

	/// <summary>
	/// While true LateUpdate leaves camera z alone; the post-credits sequence sets it for its whole
	/// run.
	/// </summary>
	public bool disableAutoZ = false;

	public GameObject _testPlanet;
	/// <summary>
	/// Planet currently shown, chosen by UpdatePlanetVisibilities; null when no planet is in reveal
	/// range.
	/// </summary>
	private LevelSelectPlanet _currentPlanet;
	public LevelSelectPlanet CurrentPlanet 
	{
		get 
		{
			return _currentPlanet;
		}
		set
		{
			_currentPlanet = value;
		}
	}

	/// <summary>
	/// Reveal also requires the camera field of view to be strictly below this value.
	/// </summary>
	[Tooltip("Minimum FoV needed to reveal a planet. If zoomed out too far it won't reveal.")]
	public PerPlatformFloat planetRevealFoV = new PerPlatformFloat(70);
	/// <summary>
	/// A planet is in range when the 2D camera distance is under radius plus this value, e.g.
	/// radius 5 and value 2 reveal it below distance 7.
	/// </summary>
	[Tooltip("How close to a planet's radius do we need to be to reveal it")]
	public PerPlatformFloat planetRevealDist = new PerPlatformFloat(2);

	/// <summary>
	/// Smoothed x position carried between frames as the SmoothDamp state for the auto z depth.
	/// </summary>
	private float currentXdepth;
	public SmoothDampSettings cameraDepthSmooth = new SmoothDampSettings(0.3f);

	/// <summary>
	/// Position tween that snaps a thrown camera onto a newly shown planet; any touch down destroys
	/// it so the drag takes over.
	/// </summary>
	public GoTween pullTween;
	public SuperSimpleTweenSettings cameraThrowZoomTween;

	/// <summary>
	/// Keeps OnClickShareVideo from starting a second polling coroutine while one runs.
	/// </summary>
	private bool checkingVideoStatus = false;

	/// <summary>
	/// Reparents the camera under cameraContainer at the origin, so the container's local z
	/// (TweenCameraZ) and the camera's own local z (auto z) add up independently. Input starts
	/// disabled and is switched on by whichever entry sequence runs.
	/// </summary>
	void Awake()
	{
		hasVisited = true;
		_testPlanet.SetActive(false);
		instance = this;

		var audioLibrary = AudioLibrary.instance;

		MouseCursorUtil.EnsureInstance();

		// Hands this scene's camera to the transition card for its next pan.
		TransitionCard.nextPanCamera = cameraController.cam;

		cameraContainer.position = Vector3.zero;

		cameraController.transform.parent = cameraContainer;

		if (listenerToDestroy != null)
		{
			Destroy(listenerToDestroy);
			listenerToDestroy = null;
		}
		
		this.bonusController.AwakeCheckBonusLevels();
		this.AllowInput(false, true, true);
	}
	/// <summary>
	/// Recomputes bonus state and every marker status from firstLevel with a fresh visited list;
	/// the entry sequence is not replayed.
	/// </summary>
	public void ReinitializeFromCloud()
	{
		Debug.Log("Cloud data was merged in. Must update level select on demand.");
		this.bonusController.AwakeCheckBonusLevels();
		UnlockNetworkNodes(this.firstLevel, null);
	}
	/// <summary>
	/// Turns off only the overlay and main cameras; the tk2d UI cameras are handled by AllowInput.
	/// </summary>
	public void SetCamerasEnabled(bool val)
	{
		UIoverlayCamera.enabled = val;
		cameraController.cam.enabled = val;
	}

	public bool HasStarted
	{
		get
		{
			return _isStarted;
		}
	}

	/// <summary>
	/// Only the default GotoCurrentLevel entry is replaced by the bonus unlock, so explicit entries
	/// such as exit or progress keep priority; the replacement is written back to the static field.
	/// </summary>
	void Start()
	{
        if (this.bonusController.NeedsUnlock && entrySequenceType == EntrySequenceType.GotoCurrentLevel)
        {
            Debug.Log("skipping normal gamestart - doing bonus unlock");
            entrySequenceType = EntrySequenceType.BonusUnlock;
        }
		StartCoroutine(StartSequence());
	}
	/// <summary>
	/// Statuses are set before waiting on readyToStart, so PlayStartSequence can read them (it
	/// looks for Unlocked bonus markers). Both buttons are hidden at zero duration;
	/// AllowInput(true) at the end of the entry sequence fades them back in. Scene audio starts one
	/// frame after _isStarted is set.
	/// </summary>
	IEnumerator StartSequence()
	{
		foreach (var planet in FindObjectsOfType<LevelSelectPlanet>())
		{
			// Inactive planets are skipped, so they can never become CurrentPlanet or be searched
			// for a target marker.
			if (!planet.gameObject.activeInHierarchy)
			{
				continue;
			}
			planets.Add(planet);
			planet.UpdateVisibility();
		}

		UnlockNetworkNodes(firstLevel, null);

		while (!readyToStart)
		{
			yield return null;
		}

		PlayStartSequence();
		UpdatePlanetVisibilities(true);

		shareVideoButton.FadeOutSprites(0f, GoEaseType.Linear, true, true, true);
		settingsButton.FadeOutSprites(0f, GoEaseType.Linear, true, true, true);

		if (incomingTransitionCamera != null)
		{
			StartCoroutine(TransitionCameraSequence());
		}

		_isStarted = true;

		yield return null;

		if (SceneAudio.instance != null)
		{
			SceneAudio.instance.Startup();
		}
	}
	/// <summary>
	/// Keeps the previous scene's camera over this scene's camera for 20 frames; if it is destroyed
	/// sooner the loop breaks, and the static is cleared either way.
	/// </summary>
	IEnumerator TransitionCameraSequence()
	{
		for (var i = 0; i < 20; i++)
		{
			if (incomingTransitionCamera != null)
			{
				incomingTransitionCamera.transform.position = cameraController.cam.transform.position;
			}
			else
			{
				Debug.Log("TransitionCamera must have been destroyed..?");
				break;
			}

			yield return null;
		}
		incomingTransitionCamera = null;
	}
	/// <summary>
	/// Depth-first walk over marker links. A completed marker does not increase nodesAway, so
	/// distance counts only incomplete markers on the path: with firstLevel completed, its
	/// incomplete link gets 0 (Unlocked), that one's links get 1 (Locked), and anything further
	/// gets Hidden. The shared visited list gives each marker one status, from the first path that
	/// reaches it in walk order, and stops cycles.
	/// </summary>
	public void UnlockNetworkNodes(LevelMarker marker, List<LevelMarker> visitedNodes = null, int nodesAway = 0)
	{
		if (visitedNodes == null)
		{
			visitedNodes = new List<LevelMarker>();
		}
		if (visitedNodes.Contains(marker))
		{
			return;
		}
		visitedNodes.Add(marker);

		if (marker.IsCompleted)
		{
			marker.SetStatus(LevelMarker.Status.Completed);
		}
		else
		{
			if (nodesAway == 0)
			{
				marker.SetStatus(LevelMarker.Status.Unlocked);
			}
			else if (nodesAway == 1)
			{
				marker.SetStatus(LevelMarker.Status.Locked);
			}
			else
			{
				marker.SetStatus(LevelMarker.Status.Hidden);
			}
			nodesAway++;
		}
		foreach (var otherMarker in marker.links)
		{
			this.UnlockNetworkNodes(otherMarker, visitedNodes, nodesAway);
		}
	}
	/// <summary>
	/// Touch down on either of the first two touches cancels a running pull tween so it does not
	/// fight the user's drag.
	/// </summary>
	void Update()
	{
		if (!_isStarted)
		{
			return;
		}
		UpdatePlanetVisibilities();

		if(TouchUtil.TouchDown(0) || TouchUtil.TouchDown(1))
		{
			KillPullTween();
		}

		AndroidBackButton();
	}
	/// <summary>
	/// Applies the orbit's frame delta to the camera so it stays over the shown planet while that
	/// planet moves.
	/// </summary>
	void LateUpdate()
	{
		if (!_isStarted)
		{
			return;
		}
		if (!disableAutoZ)
		{
			this.ApplyCameraDepthEffect();
		}

		if(_currentPlanet != null && _currentPlanet.orbit != null)
		{
			cameraController.xform.Translate(this._currentPlanet.orbit.deltaPos, Space.World);
		}
	}

	/// <summary>
	/// Blends the camera x toward the shown planet's x by PlanetObjectVisibility (Mathf.Lerp clamps
	/// this to 0..1), smooths it, and maps it to local z through GetAutoZ.
	/// </summary>
	void ApplyCameraDepthEffect()
	{
		var usePos = cameraController.xform.localPosition.x;
		if (_currentPlanet != null)
		{
			usePos = Mathf.Lerp(usePos, _currentPlanet.transform.position.x, _currentPlanet.PlanetObjectVisibility);
		}
		this.currentXdepth = cameraDepthSmooth.GetValue(currentXdepth, usePos);

		//move the camera in z
		float xDepth = GetAutoZ(currentXdepth);
		cameraController.xform.SetLocalZ(xDepth);
	}
	/// <summary>
	/// Maps x linearly to z: x 0 or less gives -15, x 30 gives -10, x 60 gives -5; there is no
	/// upper clamp.
	/// </summary>
	public float GetAutoZ(float x)
	{
		float percentage = Mathf.Max(0, x) / 30;
		float zRange = 5f;
		return (percentage * zRange) + (-15);
	}
	/// <summary>
	/// Vector3 is a value type, so this returns a modified copy and the caller's vector is
	/// unchanged.
	/// </summary>
	public Vector3 ApplyAutoZ(Vector3 input)
	{
		input.z = this.GetAutoZ(input.x);
		return input;
	}
	/// <summary>
	/// At most one container z tween runs; TweenCameraZ destroys the previous one before starting
	/// another.
	/// </summary>
	private GoTween cameraZTween;

	public SuperSimpleTweenSettings focusPlanetTween;
	public SuperSimpleTweenSettings focusPlanetFoVTween;
	public Transform camStartTransform;

	public SuperSimpleTweenSettings gotoLevelTween;
	public SuperSimpleTweenSettings gotoLevelPositionTween;

	public SuperSimpleTweenSettings exitLevelTween;
	public SuperSimpleTweenSettings exitLevelLabelTween;

	public SuperSimpleTweenSettings linkProgressTween;
	public SuperSimpleTweenSettings linkPlanetProgressTween;
	public SuperSimpleTweenSettings linkRevealNodeTween;

	/// <summary>
	/// Field of view the GotoLevel entry starts from before tweening to the controller's TargetFoV.
	/// </summary>
	public float gotoLevelStartFoV = 90;

	public float gameStartFoV;
	public float gameStartZ;
	public SuperSimpleTweenSettings gameStartGotoTween = new SuperSimpleTweenSettings(2, GoEaseType.SineInOut);
	public SuperSimpleTweenSettings gameStartGotoPositionTween = new SuperSimpleTweenSettings(2, GoEaseType.QuintIn);

	public SuperSimpleTweenSettings playLevelPositionTween;
	public float camZoomInFOV = 1;
	public SuperSimpleTweenSettings playLevelFoVTween;
	public SuperSimpleTweenSettings playLevelHideLabelTween;

	/// <summary>
	/// Nearest active planet by x/y distance only (Vector2 drops z); ties keep the earlier list
	/// entry.
	/// </summary>
	public LevelSelectPlanet ClosestPlanet
	{
		get
		{
			float closestDist = 100000f;
			LevelSelectPlanet closestPlanet = planets[0];
			foreach (var planet in planets)
			{
				float dist = Vector2.Distance(planet.transform.position, cameraController.cam.transform.position);
				if (dist < closestDist)
				{
					closestPlanet = planet;
					closestDist = dist;
				}
			}
			return closestPlanet;
		}
	}
	/// <summary>
	/// Picks the nearest planet inside both the distance and FoV reveal limits. On a change the old
	/// planet is hidden, the container z returns to 0 only when no planet replaces it, and the new
	/// planet is shown with the container pulled to planetPullZ times pullCameraZScaler. With
	/// instant true every duration is 0, so TweenCameraZ sets z directly.
	/// </summary>
	void UpdatePlanetVisibilities(bool instant = false)
	{
		float durationScale = instant ? 0f : 1f;
		LevelSelectPlanet nearestPlanet = null;
		float nearestDist = 10000f;
		foreach (var planet in planets)
		{
			float dist = Vector2.Distance(planet.transform.position, cameraController.cam.transform.position);
			bool inRevealRange = dist < planet.radius + planetRevealDist.Value && cameraController.cam.fieldOfView < planetRevealFoV.Value;
			if (dist < nearestDist && inRevealRange)
			{
				nearestPlanet = planet;
				nearestDist = dist;
			}
		}
		if (nearestPlanet != CurrentPlanet)
		{
			if (CurrentPlanet != null)
			{
				CurrentPlanet.ShowPlanet(false, durationScale);
				if (nearestPlanet == null)
				{
					instance.TweenCameraZ(0f, CurrentPlanet.config.hideCamZTween.duration * durationScale, CurrentPlanet.config.hideCamZTween.easeType);
				}
			}
			CurrentPlanet = nearestPlanet;
			if (CurrentPlanet != null)
			{
				CurrentPlanet.ShowPlanet(true, durationScale);
				instance.TweenCameraZ(_currentPlanet.config.planetPullZ.Value * _currentPlanet.pullCameraZScaler, _currentPlanet.config.showCamZTween.duration * durationScale, _currentPlanet.config.showCamZTween.easeType);
				// A throw faster than about 0.32 units (squared 0.1) is stopped and replaced by a
				// tween onto the planet's position.
				if (cameraController.throwVelocity.sqrMagnitude > 0.1f)
				{
					cameraController.throwVelocity = Vector2.zero;
					pullTween = Go.to(cameraController.xform, cameraThrowZoomTween.duration, Go.GetConfig.position(CurrentPlanet.transform, false).setEaseType(cameraThrowZoomTween.easeType));
				}
			}
		}
	}
	public void KillPullTween()
	{
		if (pullTween != null)
		{
			pullTween.destroy();
			pullTween = null;
		}
	}
	/// <summary>
	/// Clears the static so code running after this scene is gone does not reach a destroyed
	/// controller.
	/// </summary>
	void OnDestroy()
	{
		instance = null;
	}
	/// <summary>
	/// Markers on different planets get the planetary prefab, are parented to planetLinkContainer
	/// and recorded in interplanetaryLinks; same-planet links go under markerOne's planet links
	/// container. The object is activated before BuildConnection runs.
	/// </summary>
	public LevelMarkerConnector MakeLink(LevelMarker markerOne, LevelMarker markerTwo)
	{
		bool isPlanetLink = markerOne.planet != markerTwo.planet;

		var linkObject = Instantiate(isPlanetLink ? this.planetaryLinkPrefab : this.levelLinkPrefab) as GameObject;
		linkObject.SetActive(true);
		
		var connector = linkObject.GetComponent<LevelMarkerConnector>();

		//parent the planetary links to their container, since they aren't in any particular planet
		if(!isPlanetLink)
		{
			connector.transform.parent = markerOne.planet.linksContainer.transform;
		}
		else
		{
			connector.transform.parent = this.planetLinkContainer;
			this.interplanetaryLinks.Add(connector);
		}
	
		connector.BuildConnection(markerOne, markerTwo);
		return connector;
	}
	
	/// <summary>
	/// UI cameras always follow val. Camera movement and map input change only with
	/// updateCameraInput, buttons only with updateButtons; the share button test reads
	/// uiCamera.enabled, so it must run after that is set.
	/// </summary>
	public void AllowInput(bool val, bool updateButtons = true, bool updateCameraInput = true)
	{
		uiCamera.enabled = val;
		ui2Camera.enabled = val;
		if(updateCameraInput)
		{
			cameraController.enabled = val;
			inputSystem.InputEnabled = val;
		}
		if(updateButtons)
		{
			this.UpdateShareVideoButton(1);
			this.ShowSettingsButton(val);
		}
	}
	public void ShowSettingsButton(bool val)
	{
		if(val)
		{
			settingsButton.FadeInSprites(1f, GoEaseType.SineInOut, true, true, true);
		}
		else
		{
			settingsButton.FadeOutSprites(0.5f, GoEaseType.ExpoOut, true, true, true);
		}
	}
	/// <summary>
	/// True only while a recording exists that was not discarded.
	/// </summary>
	public bool ShowShareVideoButton
	{
		get
		{
			return RecordingUtil.HasRecording() && !RecordingUtil.DidDiscardLastVideo();
		}
	}
	/// <summary>
	/// The share button also stays hidden while the UI camera is off; fade-out uses half the given
	/// duration.
	/// </summary>
	private void UpdateShareVideoButton(float duration = 1f)
	{
		if(this.uiCamera.enabled && this.ShowShareVideoButton)
		{
			shareVideoButton.FadeInSprites(duration, GoEaseType.SineInOut, true, true, true);
		}
		else
		{
			shareVideoButton.FadeOutSprites(duration * 0.5f, GoEaseType.ExpoOut, true, true, true);	
		}		
	}
	/// <summary>
	/// After the preview opens, the button is refreshed only once the recording no longer exists,
	/// which the coroutine checks every frame.
	/// </summary>
	void OnClickShareVideo()
	{
		RecordingUtil.PreviewRecording();
        if (!checkingVideoStatus)
        {
            StartCoroutine(CheckShareVideoStatus());
        }
	}
	IEnumerator CheckShareVideoStatus()
	{
        checkingVideoStatus = true;
		while (true)
		{
			if (!RecordingUtil.HasRecording())
			{
				UpdateShareVideoButton();
				checkingVideoStatus = false;
				yield break;
			}
			yield return null;
		}
	}
	void OnPressButton()
	{
		inputSystem.preventClick = true;
	}
	/// <summary>
	/// Blocks camera drag, map input and both button colliders while settings are open;
	/// OnSettingsClosed undoes each of these.
	/// </summary>
	void OnClickSettings()
	{
		inputSystem.preventClick = true;
		SettingsScreen.Open();

		this.Blur(0f, 0f, GoEaseType.ExpoOut);
		this.Blur(5f, 2f, GoEaseType.ExpoOut);

		this.cameraController.inputEnabled = false;
		this.inputSystem.preventClick = true;
		this.inputSystem.InputEnabled = false;

		settingsButton.GetComponent<Collider2D>().enabled = false;
		shareVideoButton.GetComponent<Collider2D>().enabled = false;
		shareVideoButton.FadeOutSprites(0.25f, GoEaseType.ExpoOut, true, true, true);
	}
	/// <summary>
	/// Share button state is refreshed as closing begins; the settings button only returns in
	/// OnSettingsClosed.
	/// </summary>
	public void OnSettingsStartClosing(float duration)
	{
		this.UpdateShareVideoButton(0.25f);
		this.Blur(0f, duration, GoEaseType.Linear);
	}
	public void OnSettingsClosed()
	{
		this.cameraController.inputEnabled = true;
		this.inputSystem.preventClick = true;
		this.inputSystem.InputEnabled = true;

		settingsButton.GetComponent<Collider2D>().enabled = true;
		this.ShowSettingsButton(true);

		shareVideoButton.GetComponent<Collider2D>().enabled = true;
	}
	private void Blur(float targetBlur, float duration, GoEaseType easeType)
	{
	}
	/// <summary>
	/// Moves cameraContainer, not the camera, so it stacks on the auto z that LateUpdate writes to
	/// the camera; duration 0 sets z at once.
	/// </summary>
	public void TweenCameraZ(float targetZ, float duration, GoEaseType easeType)
	{
		if (cameraZTween != null)
		{
			cameraZTween.destroy();
		}
		if (duration == 0)
		{
			this.cameraContainer.SetLocalZ(targetZ);
		}
		else
		{
			cameraZTween = this.cameraContainer.TweenLocalZPosition(targetZ, duration, easeType);
		}
	}
	public void ZoomToPlanet(LevelSelectPlanet planet)
	{
		StartCoroutine(_ZoomToPlanetSequence(planet));
	}
	/// <summary>
	/// Pans to the planet at defaultZ, levels rotation and zooms to minFoV with FoV management off,
	/// then waits the longer of the two durations. TargetFoV is copied from the current FoV before
	/// management resumes so the controller does not jump back.
	/// </summary>
	IEnumerator _ZoomToPlanetSequence(LevelSelectPlanet planet)
	{
		this.AllowInput(false);
		cameraController.manageFoV = false;

		//pan and zoom to the planet's firstLevel location
		
		//do a speedy zoom in, then a slooow pan
		float posDuration = focusPlanetTween.duration;
		cameraController.transform.TweenLocalPosition(planet.transform.position.SetZ(this.cameraController.defaultZ), posDuration, focusPlanetTween.easeType);
		Go.to(cameraController.xform, posDuration, new GoTweenConfig().localRotation(Vector3.zero, false).setEaseType(focusPlanetTween.easeType));

		Go.to(cameraController.cam, focusPlanetFoVTween.duration, new GoTweenConfig().floatProp("fieldOfView", cameraController.minFoV).setEaseType(focusPlanetFoVTween.easeType));

		yield return new WaitForSeconds(Mathf.Max(posDuration, focusPlanetFoVTween.duration));
		this.AllowInput(true);
		cameraController.TargetFoV = cameraController.cam.fieldOfView;
		cameraController.manageFoV = true;
	}
	/// <summary>
	/// Zooms onto the target, then loads the "Ship_Bridge" scene behind a basic transition card.
	/// </summary>
	public void ZoomToShip(Transform targetXForm)
	{
		StartCoroutine(_ZoomToTargetSequence(targetXForm, delegate() {
			SceneManager.LoadScene("Ship_Bridge");
		}));
	}
	/// <summary>
	/// A null target skips the zoom, as LoadCredits uses. Input stays disabled because onComplete
	/// leaves the scene after the card.
	/// </summary>
	IEnumerator _ZoomToTargetSequence(Transform targetXForm, System.Action onComplete)
	{
		this.AllowInput(false);
		if(targetXForm != null)
		{
			cameraController.manageFoV = false;
			
			//pan and zoom to the planet's firstLevel location
			
			//do a speedy zoom in, then a slooow pan
			float posDuration = focusPlanetTween.duration;
			cameraController.transform.TweenLocalPosition(targetXForm.position.SetZ(this.cameraController.defaultZ), posDuration, focusPlanetTween.easeType);
			Go.to(cameraController.xform, posDuration, new GoTweenConfig().localRotation(Vector3.zero, false).setEaseType(focusPlanetTween.easeType));
			
			Go.to(cameraController.cam, focusPlanetFoVTween.duration, new GoTweenConfig().floatProp("fieldOfView", cameraController.minFoV).setEaseType(focusPlanetFoVTween.easeType));
			
			yield return new WaitForSeconds(Mathf.Max(posDuration, focusPlanetFoVTween.duration));
		}


		SceneAudio.instance.FadeOut(true);

		TransitionCard.Basic(onComplete);
	}
	/// <summary>
	/// Resolves the target ID, looks it up among active planets' markers (first match wins), then
	/// starts one coroutine. GotoCurrentLevel uses the farthest unlocked level, or the first
	/// Unlocked bonus marker when bonus levels are unlocked, and plays as GotoLevel. An exit whose
	/// ID is not found falls back to GotoLevel at firstLevel; a progress entry with no match starts
	/// nothing. Returns the type actually used.
	/// </summary>
	private EntrySequenceType PlayStartSequence()
	{
		var useEntrySequenceType = entrySequenceType;
		//used for walking the network nodes
		LevelMarker target = null;
		var targetID = entrySequenceTarget;
		
		if (useEntrySequenceType == EntrySequenceType.GotoCurrentLevel)
		{
			var farthestLevel = GameModel.instance.FarthestUnlockedLevel();
			targetID = farthestLevel;

            if (GameModel.instance.HasUnlockedBonusLevels)
            {
                bool foundBonusLevel = false;
                foreach (var planet in this.bonusController.bonusPlanets)
                {
                    foreach (var marker in planet.levelMarkers)
                    {
                        if (marker.status == LevelMarker.Status.Unlocked)
                        {
                            targetID = marker.LevelID;
                            foundBonusLevel = true;
                            break;
                        }
                    }
                    if (foundBonusLevel)
                    {
                        break;
                    }
                }
            }

			useEntrySequenceType = EntrySequenceType.GotoLevel;
		}

		if(!string.IsNullOrEmpty(targetID))
		{
			foreach (var planet in this.planets)
			{
				foreach (var marker in planet.levelMarkers)
				{
					if (marker.LevelID == targetID)
					{
						target = marker;
						break;
					}
				}
				if (target != null)
				{
					break;
				}
			}
		}
		if (useEntrySequenceType == EntrySequenceType.ExitFromLevel)
		{
			if (target == null)
			{
				Debug.Log("bad exitlevel target. recovering.");
				useEntrySequenceType = EntrySequenceType.GotoLevel;
				target = firstLevel;
			}
		}

		if (useEntrySequenceType == EntrySequenceType.None)
		{
			//default position
		}
		else if (useEntrySequenceType == EntrySequenceType.GotoLevel)
		{
			StartCoroutine(_GotoLevelSequence(target));
		}
		else if (useEntrySequenceType == EntrySequenceType.ExitFromLevel)
		{
			StartCoroutine( _ExitLevelSequence(target));
		}
		else if (useEntrySequenceType == EntrySequenceType.ProgressFromLevel && target != null)
		{
			StartCoroutine(_LevelProgressSequence(target));
		}
		else if (useEntrySequenceType == EntrySequenceType.GameEnding)
		{
			StartCoroutine(_GameEndingSequence());
		}
		else if (useEntrySequenceType == EntrySequenceType.GameStart)
		{
			StartCoroutine(_GameStartSequence());
		}
		else if (useEntrySequenceType == EntrySequenceType.GotoMothership)
		{
			StartCoroutine(_GotoMothershipSequence());
		}
        else if (useEntrySequenceType == EntrySequenceType.BonusUnlock)
        {
            StartCoroutine(_PostCreditsSequence());
        }

		return useEntrySequenceType;
	}
	/// <summary>
	/// Starts above the planet at camStartTransform's z with a wide FoV, shows planets at once and
	/// waits two frames, then pans to defaultZ while FoV tweens to TargetFoV.
	/// </summary>
	IEnumerator _GotoLevelSequence(LevelMarker marker)
	{
		cameraController.xform.position = marker.planet.transform.position.SetZ(this.camStartTransform.position.z);
		cameraController.manageFoV = false;
		cameraController.cam.fieldOfView = this.gotoLevelStartFoV;

		this.UpdatePlanetVisibilities(true);

		yield return null;
		yield return null;

		var endPos = marker.planet.transform.position;
		endPos.z = this.cameraController.defaultZ;

		this.cameraController.xform.TweenLocalPosition(endPos, this.gotoLevelPositionTween.duration, this.gotoLevelPositionTween.easeType);
		this.gotoLevelTween.FloatTween(this.cameraController.cam, "fieldOfView", this.cameraController.TargetFoV);

		yield return new WaitForSeconds(this.gotoLevelPositionTween.duration);

		cameraController.TargetFoV = cameraController.cam.fieldOfView;
		cameraController.manageFoV = true;
		this.AllowInput(true);
	}
	/// <summary>
	/// Snaps to the planet (or the marker when focusOnMarker) with the label hidden; the label
	/// fades in after 75% of exitLevelTween.duration, so the two waits add up to the full duration.
	/// With unlockAtEnd false the caller must re-enable input; otherwise input waits for any
	/// running transition card.
	/// </summary>
	public IEnumerator _ExitLevelSequence(LevelMarker marker, bool unlockAtEnd = true, bool focusOnMarker = false)
	{
		this.AllowInput(false);
		marker.visuals.LabelAlpha = 0;

		var pos = marker.planet.transform.position;
		if (focusOnMarker)
		{
			pos = marker.transform.position;
		}
		pos.z = this.cameraController.defaultZ;
		this.cameraController.transform.position = pos;

		this.UpdatePlanetVisibilities(true);

		yield return new WaitForSeconds(this.exitLevelTween.duration * 0.75f);
		this.exitLevelLabelTween.FloatTween(marker.visuals, "LabelAlpha", 1);

		yield return new WaitForSeconds(this.exitLevelTween.duration * 0.25f);

		cameraController.manageFoV = true;

		if (unlockAtEnd)
		{
			while (TransitionCard.isRunning)
			{
				yield return null;
			}
			this.AllowInput(true);
		}
	}
	/// <summary>
	/// Snaps the camera over the mothership, waits exitLevelTween.duration, then restores FoV
	/// management and input.
	/// </summary>
	IEnumerator _GotoMothershipSequence()
	{
		this.AllowInput(false);

		var xform = this.mothership.transform;

		var pos = xform.position;
		pos.z = this.cameraController.defaultZ;
		this.cameraController.transform.position = pos;

		yield return new WaitForSeconds(this.exitLevelTween.duration);

		cameraController.manageFoV = true;
		this.AllowInput(true);
	}
	/// <summary>
	/// Outgoing connectors are reset to 0 and their markers locked so they can animate open. When
	/// the first link crosses planets, that planet's other nodes are hidden first and revealed
	/// after. Connectors then tween to 1, the camera follows only a single link, and the linked
	/// markers unlock with a sound chosen by whether they cross planets. Only links[0] decides the
	/// interplanetary case.
	/// </summary>
	IEnumerator _LevelProgressSequence(LevelMarker progressTarget)
	{
		foreach (var marker in progressTarget.links)
		{
			//links out are set to progress 0
			var connectorOut = progressTarget.GetConnectorForLink(marker);
			connectorOut.Progress = 0;
			//merely set the other "outlinks", so that hopefully it is also marked as progress 0
			marker.SetStatus( LevelMarker.Status.Locked);
		}

		var singleLink = progressTarget.links.Count == 1;
		var interplanetary = progressTarget.links.Count > 0 && progressTarget.links[0].planet != progressTarget.planet;

		if (interplanetary)
		{
			this.HidePlanetNodes(progressTarget.links[0].planet, progressTarget.links[0]);
		}

		yield return StartCoroutine(_ExitLevelSequence(progressTarget, false));

		yield return new WaitForSeconds(1f);

		if (interplanetary)
		{
			progressTarget.links[0].planet.isBeingRevealed = true;
		}

		//tween the links
		if (progressTarget.links.Count > 0)
		{
			var ambience = AudioLibrary.sfx(interplanetary ? LevelSelectAudioLibrary.instance.newPlanetDraw : LevelSelectAudioLibrary.instance.newLevelDraw);
		
			var linkTween = interplanetary ? linkPlanetProgressTween : linkProgressTween;
			foreach (var marker in progressTarget.links)
			{
				var connectorOut = progressTarget.GetConnectorForLink(marker);
				connectorOut.TweenProgress(1f, linkTween.duration, linkTween.easeType);
			}

			//and zoom in on it

			if (singleLink)
			{
				var nextTarget = progressTarget.links[0];
				cameraController.xform.TweenLocalPosition(nextTarget.planet.transform.position.SetZ(this.cameraController.defaultZ), linkTween.duration, linkTween.easeType);
			}
			yield return new WaitForSeconds(linkTween.duration);

			ambience.Stop();
		}

		//turn on the ui
		uiCamera.enabled = true;



		// only then do we show the revealed node …
		foreach (var marker in progressTarget.links)
		{
			var isPlanetCrossing = marker.planet != progressTarget.planet;
			if (isPlanetCrossing)
			{
				marker.SFXTrigger(LevelSelectAudioLibrary.instance.newPlanetUnlock);
			}
			else
			{
				marker.SFXTrigger(LevelSelectAudioLibrary.instance.levelUnlock);
			}
			marker.SetStatus(LevelMarker.Status.Unlocked, this.linkRevealNodeTween.duration, this.linkRevealNodeTween.easeType);
		}
		if (progressTarget.links.Count > 0)
		{
			yield return new WaitForSeconds(linkRevealNodeTween.duration);
		}

		foreach (var node in progressTarget.links)
		{
			node.visuals.OnDoneProgressionTween();
		}

		// With exactly one link and auto play on, the next level starts at once and this coroutine
		// ends before input is re-enabled or isBeingRevealed is cleared.
		if (progressTarget.links.Count == 1)
		{
			//there's just one link, play!
			var nextTarget = progressTarget.links[0];


			//check for hidden planet nodes to fade in

			if (progressTarget.planet != nextTarget.planet)
			{
				StartCoroutine(RevealPlanetNodes(nextTarget.planet, nextTarget));
			}

			if(Globals.instance.autoPlayNextLevel)
			{
				this.PlayLevel(nextTarget);
				yield break;
			}
		}

		if (interplanetary)
		{
			progressTarget.links[0].planet.isBeingRevealed = false;
		}
		this.AllowInput(true);
	}
	/// <summary>
	/// Hides every marker on the planet except excludeNode, which stays visible as the arrival
	/// point.
	/// </summary>
	private void HidePlanetNodes(LevelSelectPlanet planet, LevelMarker excludeNode = null)
	{
		foreach (var marker in planet.levelMarkers)
		{
			if (marker == excludeNode)
			{
				continue;
			}
			marker.visuals.PlanetHide();
		}
	}
	/// <summary>
	/// Breadth-first reveal: the list is both queue and visited set, and one node appears per
	/// planetRevealDelay. startNode's links are added regardless of planet, later ones only when on
	/// this planet. startNode itself is not in the list at first, so it is revealed too if a later
	/// node links back to it.
	/// </summary>
	IEnumerator RevealPlanetNodes(LevelSelectPlanet planet, LevelMarker startNode)
	{
		List<LevelMarker> revealNodes = new List<LevelMarker>();

		revealNodes.AddRange(startNode.links);
		var currentNodeIndex = 0;
		while(currentNodeIndex < revealNodes.Count)
		{
			var currentNode = revealNodes[currentNodeIndex];
			currentNode.visuals.PlanetReveal();
			yield return new WaitForSeconds(currentNode.visuals.settings.planetRevealDelay);
			for (var i = 0; i < currentNode.links.Count; i++)
			{
				if (currentNode.links[i].planet == planet && (!revealNodes.Contains(currentNode.links[i])))
				{
					revealNodes.Add(currentNode.links[i]);
				}
			}
			currentNodeIndex++;
		}
	}
	/// <summary>
	/// First-ever entry: the camera starts at gameStartZ and gameStartFoV, the other nodes are
	/// hidden, and firstLevel is forced to Locked with zero duration on three successive frames
	/// before the pan. Input is enabled before the remaining nodes finish revealing.
	/// </summary>
	IEnumerator _GameStartSequence()
	{
		this.AllowInput(false);

		//fade in the first level
		var firstPlanet = firstLevel.planet;
		var targetZoomXForm = firstPlanet.transform;

		cameraController.xform.position = firstPlanet.transform.position.SetZ(this.gameStartZ);
		cameraController.manageFoV = false;
		cameraController.cam.fieldOfView = this.gameStartFoV;
		this.UpdatePlanetVisibilities(true);

		this.HidePlanetNodes(firstPlanet, firstLevel);
		firstLevel.SetStatus(LevelMarker.Status.Locked, 0);
		yield return null;
		firstLevel.SetStatus(LevelMarker.Status.Locked, 0);
		yield return null;
		firstLevel.SetStatus(LevelMarker.Status.Locked, 0);
		
		//zoom to the first level's planet
		//tween the planet visible and pan over
		var endPos = targetZoomXForm.position;
		endPos.z = this.cameraController.defaultZ;

		cameraController.xform.TweenLocalPosition(endPos, gameStartGotoPositionTween.duration, gameStartGotoPositionTween.easeType);
		gameStartGotoTween.FloatTween(cameraController.cam, "fieldOfView", cameraController.TargetFoV);

		yield return new WaitForSeconds(gameStartGotoPositionTween.duration);

		//show the player the initial level
		cameraController.TargetFoV = cameraController.cam.fieldOfView;
		cameraController.manageFoV = true;

		firstLevel.SFXTrigger(LevelSelectAudioLibrary.instance.newPlanetUnlock);
		firstLevel.SetStatus(LevelMarker.Status.Unlocked, this.linkRevealNodeTween.duration, this.linkRevealNodeTween.easeType);

		yield return new WaitForSeconds(linkRevealNodeTween.duration);
		firstLevel.visuals.OnDoneProgressionTween();		
		this.AllowInput(true);

		yield return StartCoroutine(RevealPlanetNodes(firstPlanet, firstLevel));
		yield return null;
	}
	/// <summary>
	/// Auto z is held off while the bonus controller moves the camera, then restored before input
	/// returns.
	/// </summary>
	IEnumerator _PostCreditsSequence()
	{
		this.disableAutoZ = true;
		yield return StartCoroutine(this.bonusController.PostCredits_MothershipApproach());

		yield return new WaitForSeconds(2f);

		yield return StartCoroutine(this.bonusController.BonusUnlockSequence());

		this.disableAutoZ = false;
		this.AllowInput(true);
	}
	/// <summary>
	/// The intro coroutine runs on introSequence's own behaviour and is not awaited; input stays
	/// off here.
	/// </summary>
	IEnumerator _GameEndingSequence()
	{
		this.AllowInput(false);

		//////////// PLAY THE INTRO!
		introSequence.StartCoroutine(introSequence.RunSequence());

		yield break;
	}

	/// <summary>
	/// Play the level of the specified marker, transitioning out of the level select
	/// </summary>
	public void PlayLevel(LevelMarker marker)
	{
		StartCoroutine(_PlayLevelSequence(marker));
	}
	/// <summary>
	/// Pan duration scales with distance: playLevelPositionTween.duration times distance/4, at
	/// least 0.4; with duration 1, distance 2 gives 0.5 and distance 1 gives 0.25, raised to 0.4.
	/// The pan targets the planet, not the marker, at the current z. The level starts in the
	/// transition card's callback.
	/// </summary>
	IEnumerator _PlayLevelSequence(LevelMarker marker)
	{
		this.AllowInput(false);

		//pan toward target button	 
		var movementScaler = Vector2.Distance(cameraController.transform.position, marker.transform.position) / 4;
		var moveDuration = playLevelPositionTween.duration * movementScaler;
		moveDuration = Mathf.Max(0.4f, moveDuration);

		cameraController.transform.TweenPosition(marker.planet.transform.position.SetZ(cameraController.transform.position.z), moveDuration, playLevelPositionTween.easeType);

		yield return new WaitForSeconds(moveDuration);

		var label = marker.visuals.label;

		label.TweenAlpha(0, 1, GoEaseType.SineOut, 0);
		label.TweenAlpha2(0, 1, GoEaseType.SineOut, 0);

		cameraController.manageFoV = false;

		var levelData = Globals.instance.GetLevelDataByID(marker.LevelID);

		TransitionCard.LevelSelectToLevel(levelData, cameraController.cam, delegate() {
			GameController.PlayLevel(levelData);
		});
		SceneAudio.instance.FadeOut(true);

		yield return new WaitForSeconds(1f);
	}
	private float __lastTap = 0;
	/// <summary>
	/// Two calls within 0.5 seconds send an analytics event and load the "Test_Reassembler" scene;
	/// each call records its time.
	/// </summary>
	public void DoNothingInParticular()
	{
		var diff = Time.time - __lastTap;
		if( diff < 0.5f )
		{
			if (Analytics.gua != null)
			{
				Analytics.gua.sendEventHit("Secret", "Cat");
			}
            SceneManager.LoadScene("Test_Reassembler");
		}
		__lastTap = Time.time;
	}
	public void LoadCredits()
	{
		StartCoroutine(_ZoomToTargetSequence(null, delegate() {
			CreditsController.Load(false);
		}));
	}
	/// <summary>
	/// Statics outlive scene loads: the Load helpers write them before LoadScene, Start and
	/// PlayStartSequence read them. Helpers that set only the type keep the previous target.
	/// </summary>
	private static EntrySequenceType entrySequenceType;
	private static string entrySequenceTarget;

	/// <summary>
	/// Sets the entry without loading, for callers that load the scene themselves.
	/// </summary>
	public static void ConfigureLoad(EntrySequenceType sequenceType, string sequenceTarget)
	{
		entrySequenceType = sequenceType;
		entrySequenceTarget = sequenceTarget;
	}
	public static void LoadForExitLevel(string levelID, bool asynch = false)
	{
		entrySequenceType = EntrySequenceType.ExitFromLevel;
		entrySequenceTarget = levelID;
		Load(asynch);
	}
	public static void LoadForLevelProgression(string levelID, bool asynch = false)
	{
		entrySequenceType = EntrySequenceType.ProgressFromLevel;
		entrySequenceTarget = levelID;
		Load(asynch);
	}
	public static void LoadAndShowLevel(string levelID, bool asynch = false)
	{
		entrySequenceType = EntrySequenceType.GotoLevel;
		entrySequenceTarget = levelID;
		Load(asynch);
	}
	public static void LoadAndShowEnding(bool asynch = false)
	{
		entrySequenceType = EntrySequenceType.GameEnding;
		Load(asynch);
	}
	public static void LoadToFurthestLevel(bool asynch = false)
	{
		entrySequenceType = EntrySequenceType.GotoCurrentLevel;
		Load(false);
	}
    public static void LoadForPostCredits()
    {
        entrySequenceType = EntrySequenceType.BonusUnlock;
		Load(false);
    }
    public static void LoadToMothership()
	{
		entrySequenceType = EntrySequenceType.GotoMothership;
		Load(false);
	}
	/// <summary>
	/// Replaces all loaded scenes with "LevelSelect"; LoadAdditive instead adds it beside them.
	/// Both clear allowTest.
	/// </summary>
	static void Load(bool asynch = false)
	{
		allowTest = false;
		SceneManager.LoadScene("LevelSelect");
	}
	public static void LoadAdditive()
	{
		allowTest = false;
		SceneManager.LoadScene("LevelSelect", LoadSceneMode.Additive);
	}
	public static bool allowTest = true;
	/// <summary>
	/// Escape, which Unity also reports for the Android back button, first closes the settings
	/// screen and otherwise tries to quit.
	/// </summary>
	private void AndroidBackButton()
	{
		//exit?
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (SettingsScreen.isOpen)
			{
				SettingsScreen.TryClose();
			}
			else
			{
				QuitUtil.TryQuit();
			}
		}
	}
}
