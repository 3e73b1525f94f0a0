/*
 * Runs the ship bridge scene in one of two modes, chosen by the static endingSequence. In the
 * normal mode, Awake enables the core game systems, turns off input, hides uncollected critters
 * and starts the looping screen scan. In the ending mode, it hides the counter and UI camera and
 * shows both critters. SpaceshipSequence is a coroutine that plays the landing, the walk to the
 * door and the camera move to the bridge. Spine events on the screen drive the critter counter:
 * "counter_in" tweens CritterCount and the loop sound parameter, and "counter_out" fades the
 * counter out. Awake sets the static instance and OnDestroy clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using Spine.Unity;

public class ShipBridgeController : MonoBehaviour 
{
	public static ShipBridgeController instance;
	
	public static bool endingSequence;
	public bool testEndingSequence;
	public bool testSpaceshipSequence;
	public bool testEndingScreen;
	public SkeletonAnimation screenSpineAnim;
	
	public GameObject coreGameSystems;
	public GameObject cameraStart;
	
	public GameObject bridgeUICamera;
	public Camera bridgeCamera;
	
	public GameObject staticBackground;
	public GameObject warpStarfield;
	
	public WalkyDude bridgeCritterOne;
	
	public SkeletonAnimation leftDoor;
	public SkeletonAnimation rightDoor;
	
	public SkeletonAnimation leftTerminal;
	public SkeletonAnimation rightTerminal;
		
	float origFieldOfView;
	Vector3 origCameraPos;
	
	public Transform screenZoomTransform;
	
	Vector3 origStarfieldPos;
	
	public GameObject critterCounter;
	public tk2dTextMesh critterCounterText;
	SweetChargingSound counterSound;
	
			
	/// <summary>
	/// Each inner list holds the screen circle slot numbers for one planet, indexed by planet ID
	/// minus one. SetupSpineCompletionColors fills the slots in list order, so planet 2 lights 18
	/// first, then 15, then 13.
	/// </summary>
	public System.Collections.Generic.List<System.Collections.Generic.List<int>> planetCircleMap = new System.Collections.Generic.List<System.Collections.Generic.List<int>>()
	{
	  new System.Collections.Generic.List<int> {14, 12},
	  new System.Collections.Generic.List<int> {18, 15, 13},
	  new System.Collections.Generic.List<int> {16},
	  new System.Collections.Generic.List<int> {20, 17},
	  new System.Collections.Generic.List<int> {22, 21, 19}
	};
	
	public SceneAudio sceneAudio;
	public WalkyDude orangeCritter;
	public WalkyDude redCritter;
	
	public Color completedSlotColor = Color.green;
	
	int numCrittersCollected;
	int totalCritters;
	public float scanSoundDelay = 1;
	public float scanSoundZoomDelay = 1;
	public float scanSoundZoom2Delay = 1;
	public float ENDscanSoundDelay = 1;
	public float ENDscanSoundZoomDelay = 1;
	public float ENDscanSoundZoom2Delay = 1;
	float critterCounterSound;
	TatInstance counterLoopSound;
	public SuperSimpleTweenSettings counterFadeInTween;
	public SuperSimpleTweenSettings counterFadeOutTween;
	public SimpleTweenSettings counterTextTween;
	public float idleCounterWait;
	
	int _critterCount;
	public float shipDudeSpeed = 1.5f;
	
	public string screenIdleLoop = "idle";
	public string screenScanLoop = "screen_loop_b";
	public string screenScanEnding = "screen_loop_b";
	
	public float shipDudeDepthDelay = 0.3f;
	public int shipDudeNewDepth = 1;
	
	public float shipDudeDoorDelay = 0.5f;
	public float shipDudeDoorCloseDelay = 0.5f;
	
	public GameObject exitButton;
	
	void Awake()
	{
		instance = this;
		// UpdateCritterCounter sets totalCritters before assigning CritterCount, whose setter
		// writes that total into the text.
		UpdateCritterCounter();
		SetupShipDude();
		warpStarfield.SetActive(false);
		staticBackground.SetActive(true);
			
		origFieldOfView = bridgeCamera.fieldOfView;
		origCameraPos = bridgeCamera.transform.position;
		
		origStarfieldPos = warpStarfield.transform.position;
		
		if (endingSequence)
		{
			critterCounter.SetActive(false);
			bridgeUICamera.SetActive(false);
			
			if(LevelSelectController.hasVisited == true)//dont play missile/beam sounds again
			{
				bridgeCamera.GetComponent<AudioListener>().enabled = false;
			}
			
			orangeCritter.gameObject.SetActive(true);
			redCritter.gameObject.SetActive(true);

		}
		else
		{
			coreGameSystems.SetActive(true);
			cameraStart.SetActive(true);
			bridgeUICamera.SetActive(true);
			bridgeCamera.gameObject.SetActive(false);
			// While the bridge plays, player input and the game camera controller are off.
			GameController.instance.inputSystem.SetEnabled(false);
			GameController.instance.cameraController.enabled = false;
			
			GameController.instance.tutorialRunning = true;
			
			sceneAudio.Startup();
			
			if (GameModel.instance.NumCrittersCollectedOfType(WalkyDude.Type.Orange) <= 0)
			{
				orangeCritter.gameObject.SetActive(false);
			}
			
			if (GameModel.instance.NumCrittersCollectedOfType(WalkyDude.Type.Red) <= 0)
			{
				redCritter.gameObject.SetActive(false);
			}
			
			// A start value of 0 becomes -1 after the first pass and keeps falling, so the count
			// never equals 0 and the scan repeats until the coroutine is stopped.
			StartCoroutine( ScanAnimSequence(0) );
		}
	}
	
	IEnumerator Start()
	{
		var track = rightTerminal.state.GetCurrent(0);
		
		if (track != null)
		{
			// The right terminal is jumped to a random point in its current animation, and the
			// time scales differ (left 1.0 to 1.1, right 0.9 to 1.0), so the two terminals run out
			// of step.
			track.Time += track.Animation.Duration * UnityEngine.Random.value;
		}
		
		leftTerminal.timeScale = 1.0f + UnityEngine.Random.value * 0.1f;
		rightTerminal.timeScale = 1.0f - UnityEngine.Random.value * 0.1f;
		
		// The exit button fades in only after the transition card has finished, and not at all in
		// the ending sequence.
		while (TransitionCard.isRunning)
		{
			yield return null;
		}
		
		if (!endingSequence)
		{
			exitButton.FadeInSprites(1f, GoEaseType.Linear);
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			var button = exitButton.GetComponent<tk2dUIItem>();
			// Escape acts like the exit button only while it is active and enabled.
			// ReturnToLevelSelect disables it, so further presses do nothing.
			if (exitButton.activeInHierarchy && button.enabled)
			{
				ReturnToLevelSelect(button);
			}
		}
	}
		
	void UpdateCritterCounter()
	{
		numCrittersCollected = GameModel.instance.NumCrittersCollected();
		totalCritters = Globals.instance.numTotalCritters;
		// The shown count is capped at the total: 27 collected out of 25 displays as 25/25.
		numCrittersCollected = Mathf.Min(totalCritters, numCrittersCollected);
		
		CritterCount = numCrittersCollected;
	}
	
	public float CritterCounterSound
	{
		get
		{
			return critterCounterSound;
		}
		set
		{
			critterCounterSound = value;
			
			if (counterLoopSound != null)
			{
				// Setting this property pushes the value into the loop sound, so tweening it
				// drives the sound. Before "counter_in" starts the loop, only the field changes.
				counterLoopSound.InputParameter01 = value;
			}
		}
	}
	
	void SetupSpineEvents()
	{
		Debug.Log("setup spine events");
		screenSpineAnim.state.Event += (Spine.AnimationState state, int trackIndex, Spine.Event e) => 
		{
			if (e.Data.Name.EqualsFast ("counter_in")) 
			{
				screenSpineAnim.SFXTrigger(AudioLibraryIntroSequence.instance.counterAppear);
				// The counter restarts at 0 and, after counterTextTween's delay, tweens up to the
				// collected count. The sound parameter tweens to collected divided by total, so 12
				// of 24 gives 0.5.
				CritterCount = 0;
				critterCounter.FadeInSprites(counterFadeInTween.duration, counterFadeInTween.easeType);
				
				CritterCounterSound = 0;
				counterLoopSound = screenSpineAnim.SFXTrigger(AudioLibraryIntroSequence.instance.counterLoop, 0f);
				
				Go.to( this, counterTextTween.duration, 
					Go.GetConfig
						.intProp("CritterCount", numCrittersCollected)
						.floatProp("CritterCounterSound", (float)numCrittersCollected / (float)totalCritters )
						.onComplete(x => 
						{
							if (counterLoopSound != null)
							{
								counterLoopSound.Stop(0.2f);
							}
							
							// The value reaches 1 only when every critter is collected. The finish
							// sound then plays and the text pops from 0.8 to 1.2 scale with
							// BackOut.
							if (CritterCounterSound >= 1f)
							{
								screenSpineAnim.SFXTrigger(AudioLibraryIntroSequence.instance.counterFinish);
								critterCounterText.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
								critterCounterText.transform.TweenLocalScale(1.2f, 0.4f, GoEaseType.BackOut);
							}
						} )
						.setDelay(counterTextTween.delay)
						.setEaseType( counterTextTween.easeType )
					 );

			}
			else if (e.Data.Name.EqualsFast ("counter_out")) 
			{
				critterCounter.FadeOutSprites(counterFadeOutTween.duration, counterFadeOutTween.easeType);
				screenSpineAnim.SFXTrigger(AudioLibraryIntroSequence.instance.counterDisappear);
			}
		};
	}
	
	void SetupSpineCompletionColors()
	{
		// Planet IDs 1 to 5 map to planetCircleMap entries 0 to 4.
		for (int p = 0; p < 5; ++p)
		{
			int planetID = p + 1;
			var planet = Globals.instance.GetPlanetByID(planetID);
			int numLevels = planet.levelIDs.Length;
			int numCompleted = GameModel.instance.NumLevelsCompleted(planetID);
			
			// A finished planet lights all of its slots.
			if (numCompleted >= numLevels)
			{
				foreach (var slotIndex in planetCircleMap[p])
				{
					SetBlip(slotIndex);
				}
			}
			else if (numCompleted > 0)
			{
				// A partly finished planet lights floor(ratio × slot count) slots, with a minimum
				// of one when it has several. On a 3-slot planet, 1 of 6 levels gives floor(0.5) =
				// 0, which is raised to 1. A single-slot planet stays dark until fully finished.
				float ratio = (float)numCompleted / numLevels;
				int fillNum = Mathf.FloorToInt(ratio * planetCircleMap[p].Count);
				
				if (planetCircleMap[p].Count > 1)
				{
					fillNum = Mathf.Max(1, fillNum);
				}
				
				for (int i = 0; i < fillNum; ++i)
				{
					SetBlip(planetCircleMap[p][i]);
				}
			}
		}
	}
	
	void SetBlip( int index )
	{
		// Slot names take the form ship_screen_circle14. A missing slot is logged and skipped.
		string slotName = "ship_screen_circle" + index;
		var slot = screenSpineAnim.Skeleton.FindSlot(slotName);
		
		if (slot == null)
		{
			Debug.LogError("no slot " + slotName);
			return;
		}
		
		slot.SetColor(completedSlotColor);
	}
	
	public IEnumerator ScanAnimSequence( int numLoops = 0 )
	{
		critterCounter.FadeOutSprites(0f);
		yield return null;
		
		// Event handlers are attached one frame after the counter has been hidden instantly.
		SetupSpineEvents();
	
		while (true)
		{
			// The 0.1-second delay makes the colours apply after PlayBridgeAnim below has reset
			// the skeleton to its setup pose, which would otherwise overwrite them.
			Invoke("SetupSpineCompletionColors", 0.1f);
			
			if (endingSequence)
			{
				// The sound coroutine runs alongside the scan and is not awaited; each loop waits
				// only for the screen animation to complete.
				StartCoroutine( BridgeScanEndingSFX() );
				yield return StartCoroutine( PlayBridgeAnimSequence( screenScanEnding, 1 ) );
			}
			else
			{
				StartCoroutine( BridgeScanSFX() );
				yield return StartCoroutine( PlayBridgeAnimSequence( screenScanLoop, 1 ) );
			}
			
			numLoops --;
			if (numLoops == 0)
			{
				yield break;
			}
		}
	}
	
	IEnumerator BridgeScanSFX()
	{
		// The delays add up: with every value at 1, the scan sound plays at 1 s, the zoom at 2 s
		// and the biome sound at 3 s.
		yield return new WaitForSeconds(scanSoundDelay);
		AudioLibrary.sfx(AudioLibraryIntroSequence.instance.screenScanPlanets, -1f);
		
		yield return new WaitForSeconds(scanSoundZoomDelay);
		AudioLibrary.sfx(AudioLibraryIntroSequence.instance.screenZoom, -1f);
		
		yield return new WaitForSeconds(scanSoundZoom2Delay);
		AudioLibrary.sfx(AudioLibraryIntroSequence.instance.screenScanBiome, -1f);
	}
	
	IEnumerator BridgeScanEndingSFX()
	{
		yield return new WaitForSeconds(ENDscanSoundDelay);
		AudioLibrary.sfx(AudioLibraryIntroSequence.instance.screenScanPlanets, -1f);
	}
	
	StringBuilder _stringBuilder = new StringBuilder(10);
	public int CritterCount
	{
		get
		{
			return _critterCount;
		}
		set
		{
			_critterCount = value;
			// One StringBuilder is reused to rebuild the "count/total" text, such as "7/25".
			_stringBuilder.Length = 0;
			_stringBuilder.Append( _critterCount );
			_stringBuilder.Append("/");
			_stringBuilder.Append( totalCritters );
			critterCounterText.text = _stringBuilder.ToString();
		}
	}
	
	public void ActivateCamera( bool val )
	{
		bridgeCamera.enabled = val;
		// The field of view, camera position and starfield position captured in Awake are restored
		// whether val is true or false.
		bridgeCamera.fieldOfView = origFieldOfView;
		bridgeCamera.transform.position = origCameraPos;
		bridgeCamera.GetComponent<AudioListener>().enabled = val;
		warpStarfield.transform.position = origStarfieldPos;
	}
	
	
	[ContextMenu("Screen Zoom In")]
	public void ScreenZoomIn( bool val )
	{
		// True moves the camera to the screen zoom point; false returns it to the bridge position.
		bridgeCamera.transform.position = val ? screenZoomTransform.position : bridgeCamPosition.position;
	}
	
	public void PlayBridgeAnim( string animName, float timeScale = 1, Action onComplete = null, bool loops = false )
	{
		if (onComplete != null)
		{
			// onComplete runs from the Spine state's Complete event, which is how
			// PlayBridgeAnimSequence learns that the animation ended.
			screenSpineAnim.state.Complete += (Spine.AnimationState state, int trackIndex, int loopCount) => { onComplete (); };
		}
		
		// Tracks are cleared and the skeleton reset to its setup pose, with Update and LateUpdate
		// called around PlayAnimation, so the new animation's first pose is applied in this same
		// frame.
		screenSpineAnim.state.ClearTracks();
		screenSpineAnim.Skeleton.SetToSetupPose();
		screenSpineAnim.Update();
		screenSpineAnim.LateUpdate();
		
		screenSpineAnim.PlayAnimation(animName, loops, timeScale );
		screenSpineAnim.Update();
		screenSpineAnim.LateUpdate();
	}
	
	public IEnumerator PlayBridgeAnimSequence( string animName, float timeScale = 1 )
	{
		bool complete = false;
		PlayBridgeAnim(animName, timeScale, 
			()=>
			{
				complete = true;
			});
			
		// The flag captured by the lambda is polled once per frame until Complete sets it.
		while (!complete)
		{
			yield return null;
		}
	}
	

	public CritterGotoPointState CritterGoto( WalkyDude critter, Vector3 targetPos, float speedScaler = 1, Action onComplete = null )
	{
		var state = new CritterGotoPointState();
		state.targetPos = targetPos;
		state.speedScaler = speedScaler;
		state.onComplete = onComplete;
		
		// The state is initialised before it becomes the critter's active state. It is returned so
		// callers can keep a handle to it.
		critter.InitState(state);
		critter.SetState( state );
		return state;
	}
	
	public void CritterAnim( WalkyDude critter, string anim, bool loop )
	{
		critter.playAnimState.PlayAnim(anim, loop);
	}
	
	public void ToggleAnimations( bool val )
	{
		screenSpineAnim.gameObject.SetActive(val);
		
		// left/right doors 
		leftDoor.gameObject.SetActive(val);
		rightDoor.gameObject.SetActive(val);
		
		// left/right terminals
		leftTerminal.gameObject.SetActive(val);
		rightTerminal.gameObject.SetActive(val);	
		
		bridgeCritterOne.gameObject.SetActive(val);
	}
	
	
	public void ReturnToLevelSelect( tk2dUIItem uiItem )
	{
		// The button is disabled first so a second tap or Escape cannot start another exit. The
		// mothership loads when ExitLevel completes.
		uiItem.enabled = false;
		exitButton.FadeOutSprites(0.5f, GoEaseType.Linear);
		GameController.instance.ExitLevel( () => { LevelSelectController.LoadToMothership(); }, 
			false, true );
	}
	
	public Transform bridgeCamPosition;
	public Transform hangarCamPosition;
	
	public Animation spaceshipAnimator;
	public Spaceship mainSpaceship;
	
	
	public WalkyDude mainShipDude;
	
	
	public SkeletonAnimation lowerLeftDoor;
	public SkeletonAnimation lowerRightDoor;
	
	public TweenSettings bridgeCamTweenSettings;
	
	public EndSequenceShipController shipController;
	public Transform shipDudeFinalPosition;
	
	public IEnumerator SpaceshipSequence()
	{
		bridgeCamera.transform.position = hangarCamPosition.position;
		
		// The ambience instance is kept so FadeOutAmbience can stop it later.
		ambience = screenSpineAnim.SFXTrigger(AudioLibraryIntroSequence.instance.mothershipAmbience);
		
		shipController.Begin();
		
		spaceshipAnimator.Play();
		
		// Waits for the legacy landing Animation to stop playing before the ship dude leaves.
		while (spaceshipAnimator.isPlaying)
		{
			yield return null;
		}
		
		shipController.OnDoneLanding();

		// Restores the physics, world object and component that SetupShipDude turned off in Awake,
		// and detaches the dude from the ship.
		DisembarkShipDude();
		yield return StartCoroutine( ShipDudeWalkOver() );
		
		PlayBridgeAnim(screenIdleLoop, 1, null, true);
		
		bridgeCamera.transform.TweenPosition(bridgeCamPosition.position, bridgeCamTweenSettings);
		
		// Timings are fractions of the camera tween's wait time: the critter moves to the upper
		// right door at half, and that door opens at three quarters.
		yield return new WaitForSeconds(bridgeCamTweenSettings.WaitTime * 0.5f);
		TeleportCritterUp();
		
		yield return new WaitForSeconds(bridgeCamTweenSettings.WaitTime * 0.25f);
		OpenDoors( rightDoor );
		StartCoroutine( CloseTopDoorSequence() );
		
		yield return new WaitForSeconds(0.3f);
		// 0.3 s after the door opens, the dude is given its new depth and walks to its final
		// position.
		mainShipDude.meshRenderer.sortingOrder = shipDudeNewDepth;
		CritterGoto( mainShipDude, shipDudeFinalPosition.position, shipDudeSpeed );
		
		yield return new WaitForSeconds(1.5f);
	}
	
	public TatInstance ambience;
	
	public void FadeOutAmbience()
	{
		if (ambience != null)
		{
			ambience.Stop(0.1f);
		}
	}
	
	IEnumerator CloseTopDoorSequence()
	{
		yield return new WaitForSeconds(shipDudeDoorCloseDelay);
		CloseDoors( rightDoor );
	}
	
	void SetupShipDude()
	{
		var critter = mainShipDude;
		// From Awake until DisembarkShipDude, the dude is frozen and drawn at its ship-entry sort
		// order.
		critter.body.simulated = false;
		critter.worldObject.enabled = false;
		critter.enabled = false;
		
		critter.meshRenderer.sortingOrder = critter.config.enterShipSortOrder;
	}
	
	
	
	void DisembarkShipDude()
	{
		var critter = mainShipDude;
		critter.body.simulated = true;
		critter.worldObject.enabled = true;
		critter.enabled = true;
		critter.xform.parent = null;
	}
	
	static Action onShipDudeReachedDoor;
	
	IEnumerator ShipDudeWalkOver()
	{
		CritterGoto( mainShipDude, lowerRightDoor.transform.position, shipDudeSpeed, onShipDudeReachedDoor );
		yield return new WaitForSeconds(shipDudeDepthDelay);
		// After shipDudeDepthDelay (0.3 s by default), the dude's sort order changes. The door
		// opens shipDudeDoorDelay later.
		mainShipDude.meshRenderer.sortingOrder = shipDudeNewDepth;
		
		yield return new WaitForSeconds(shipDudeDoorDelay);
		OpenDoors( lowerRightDoor );
		
		yield return new WaitForSeconds(shipDudeDoorCloseDelay);
		//move person behind doors
		mainShipDude.meshRenderer.sortingOrder = -1;
		lowerRightDoor.GetComponent<MeshRenderer>().sortingOrder = 20;
		CloseDoors( lowerRightDoor );
	}
	
	void TeleportCritterUp()
	{
		mainShipDude.xform.position = rightDoor.transform.position;
		mainShipDude.Wait(999, null);
	}
	
	void OpenDoors( SkeletonAnimation anim )
	{
		// "open" and "closed" are both played as looping animations, each with its door sound.
		anim.PlayAnimation( "open", true, 1f );
		anim.SFXTrigger(AudioLibrary.instance.smallDoorOpen);
	}
	
	void CloseDoors( SkeletonAnimation anim )
	{
		anim.PlayAnimation( "closed", true, 1f );
		anim.SFXTrigger(AudioLibrary.instance.smallDoorClose);
	}
}
