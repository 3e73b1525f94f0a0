/*
 * Runs scene transitions with one persistent full-screen card that slides over the view, calls a
 * scene-loading callback while the screen is covered, then slides away. The static entry points
 * (LevelToLevel, ExitLevel, Basic and others) fetch the cached instance with GetTransition, set
 * direction, pan camera and center text, store sceneLoadFunc and start TransitionSequence. That
 * coroutine measures the view with Resize, runs SlideIn, optionally slides the center text, loads
 * the scene, unloads unused assets, and then runs SlideOut. SlideOut pans a camera chosen from the
 * new scene into place before the instance goes back to the cache. The static isRunning and
 * transitionStartReady flags expose progress to other code.
 */
using UnityEngine;
using System.Collections;

public class TransitionCard : MonoBehaviour
{

	/// <summary>
	/// Up starts at 1, so Down=2, Left=3, Right=4; SetDirection treats Left and Right as horizontal
	/// and gives Down and Left a negative sign.
	/// </summary>
	public enum Dir { Up = 1, Down, Left, Right };

	/// <summary>
	/// Extra world units added to the card size beyond the visible area, and to the off-screen
	/// start and end distance together with panOffset.
	/// </summary>
	public float sizePadding = 4;
	public float panOffset = 4;

	/// <summary>
	/// False from the start of a sequence until the scene has loaded, assets are unloaded and two
	/// more frames have passed; set true just before the slide-out.
	/// </summary>
	public static bool transitionStartReady;

	public SimpleQuad background;
	public SimpleQuad shadingOverlay;
	public CircleFader circleFade;
	/// <summary>
	/// Radius the circle fader had at Awake, restored by ShowCenter(true) after ShowCenter(false)
	/// set it to 0.
	/// </summary>
	private float circleVisibleRadius;

	public Transform card;
	public Transform centerContent;
	public tk2dTextMesh centerText;
	public tk2dTextMesh nextCenterText;
	public tk2dTextMesh centerTextAlt;
	public tk2dTextMesh nextCenterTextAlt;
	public tk2dSprite leftShadow;
	public tk2dSprite rightShadow;
	public tk2dSprite topShadow;
	public tk2dSprite bottomShadow;

	/// <summary>
	/// Invoked once while the card covers the screen; GetTransition resets it to null so a callback
	/// from an earlier transition is not reused.
	/// </summary>
	public System.Action sceneLoadFunc;

	/// <summary>
	/// Each duration is multiplied by durationScaler, e.g. 3 seconds becomes 1.5 when Basic sets
	/// the scaler to 0.5.
	/// </summary>
	public SuperSimpleTweenSettings slideInTween = new SuperSimpleTweenSettings(3, GoEaseType.SineInOut);
	public SuperSimpleTweenSettings slideOutTween = new SuperSimpleTweenSettings(3, GoEaseType.SineInOut);
	public SuperSimpleTweenSettings centerSwitchTween = new SuperSimpleTweenSettings(1, GoEaseType.SineInOut);

	public Camera panCamera;
	/// <summary>
	/// If set before the slide-out, SelectNextPanCamera uses this camera instead of searching the
	/// new scene; it is cleared after every slide-out.
	/// </summary>
	public static Camera nextPanCamera;

	/// <summary>
	/// Fraction of the visible width (or height, for the Y scaler) the pan camera travels; with
	/// width 20 and 0.9 the camera moves 18 units while the card moves its full distance.
	/// </summary>
	public float cameraPanMoveScaler = 0.9f;
	public float cameraPanMoveYScaler = 0.9f;

	public Camera transitionCamera;

	/// <summary>
	/// Single reused instance; it is only assigned by ReturnTransition, so GetTransition
	/// instantiates the prefab while this is still null.
	/// </summary>
	private static TransitionCard cachedTransition;
	public static bool isRunning = false;

	/// <summary>
	/// World-space rectangle the transition camera sees on the z=0 plane, recomputed by Resize at
	/// the start of each sequence.
	/// </summary>
	private Rect cameraScreenRect;

	private bool horizontal = true;
	/// <summary>
	/// Signs of +1 or -1: the card starts at +distance*In and leaves toward -distance*Out, so equal
	/// signs make it keep moving the same way and opposite signs send it back where it came from.
	/// </summary>
	private float directionScalerIn = 1;
	private float directionScalerOut = 1;

	private bool slideCamera = true;

	/// <summary>
	/// When true, TransitionSequence skips the center-text slide; SetLevelNumbers and ShowCenter
	/// set it.
	/// </summary>
	private bool skipCenterSlide;

	/// <summary>
	/// Reset to 1 by GetTransition; Basic and BasicDirection set it to 0.5 to halve every tween.
	/// </summary>
	public float durationScaler = 1;

	public TatSound transitionInSFX;
	public TatSound transitionOutSFX;
	public TatSound transitionAdvanceSFX;
	public TatSound transitionUpSFX;
	public TatSound transitionDownSFX;

	/// <summary>
	/// Captured here, before any ShowCenter(false) can zero the radius.
	/// </summary>
	void Awake() {
		circleVisibleRadius = circleFade.Radius;
	}

	/// <summary>
	/// Creates the instance ahead of time and parks it with its camera disabled, so the first real
	/// transition does not pay for instantiation.
	/// </summary>
	public static void Preload() {
		TransitionCard t = GetTransition();
		ReturnTransition(t);
	}

	/// <summary>
	/// Reuses the cached card or instantiates the prefab and keeps it across scene loads. It then
	/// re-enables the camera, zeroes the x/y of the camera and card (keeping z), and resets the
	/// duration scaler and callback left from an earlier run.
	/// </summary>
	public static TransitionCard GetTransition() {
		TransitionCard t = cachedTransition;
		if (cachedTransition == null) {
			GameObject go = Instantiate(Globals.instance.transitionCardPrefab) as GameObject;
			t = go.GetComponent<TransitionCard>();
			DontDestroyOnLoad(go);
		}

		t.transitionCamera.enabled = true;
		Vector3 pos = t.transitionCamera.transform.localPosition;
		pos.x = pos.y = 0;
		t.transitionCamera.transform.localPosition = pos;

		pos = t.card.transform.localPosition;
		pos.x = pos.y = 0;
		t.card.transform.localPosition = pos;

		t.durationScaler = 1;

		t.sceneLoadFunc = null;

		return t;
	}

	/// <summary>
	/// Stores the card for reuse and disables its camera so it stops rendering.
	/// </summary>
	public static void ReturnTransition(TransitionCard card) {
		cachedTransition = card;
		card.transitionCamera.enabled = false;
	}

	void StartTransition() {
		StartCoroutine(TransitionSequence());
	}

	IEnumerator TransitionSequence() {
		isRunning = true;

		// Cleared first so code watching this flag waits for the new scene.
		transitionStartReady = false;

		// Must run before SlideIn, which places the card using cameraScreenRect.
		Resize();

		// An earlier center slide leaves centerContent shifted, so it is moved back before the
		// card appears.
		centerContent.localPosition = Vector3.zero;

		transitionCamera.enabled = true;

		yield return StartCoroutine(SlideIn());

		if (!skipCenterSlide) {
			// Target is the mirrored x of nextCenterText, e.g. a next-text x of 5 moves
			// centerContent to -5.
			Vector3 slidePos = nextCenterText.transform.localPosition;
			slidePos.x = -slidePos.x;

			GoTween centertextTween = centerContent.TweenLocalPosition(slidePos, centerSwitchTween.duration * durationScaler, centerSwitchTween.easeType).DontKillOnLoad();
			this.SFXTrigger(transitionAdvanceSFX);

			while (centertextTween.state == GoTweenState.Running) {
				yield return null;
			}
		}

		// Runs only after SlideIn finishes, so the scene switch happens fully behind the card; a
		// null callback only logs an error and the card still slides out.
		if (sceneLoadFunc != null) {
			sceneLoadFunc();
		} else {
			Debug.LogError("transition has no switch function");
		}
		yield return null;

		// Frees assets the previous scene no longer references before the card reveals the new
		// one.
		yield return Resources.UnloadUnusedAssets();

		// Two more frames pass before the ready flag is raised and the card leaves.
		yield return null;
		yield return null;

		transitionStartReady = true;

		yield return StartCoroutine(SlideOut());

		isRunning = false;
		// The instance goes back to the cache only after the slide-out completes, which also
		// disables its camera.
		ReturnTransition(this);

		yield break;
	}

	IEnumerator SlideIn() {

		// Stops any tween on the outgoing camera so the pan below starts from its current
		// position.
		LockCamera(panCamera);

		// Camera controllers are disabled so they do not fight the pan tween.
		if (panCamera != null) {
			CameraController camController = panCamera.GetComponent<CameraController>();
			camController.enabled = false;
			DrunkMovement dm = camController.GetComponent<DrunkMovement>();
			if (dm != null) {
				dm.enabled = false;
			}
		}

		// Tweens ignore Time.timeScale, except that when the game is paused (timeScale 0 or below)
		// the Manual update type is chosen.
		GoUpdateType updateType = GoUpdateType.TimeScaleIndependentUpdate;
		if (Time.timeScale <= 0) {
			updateType = GoUpdateType.Manual;
		}

		GoTween cardTween = null;
		if (horizontal) {
			// Starts the card just beyond the screen edge: width 20, padding 4, panOffset 4 gives
			// x=28 for In=1 or -28 for In=-1, then tweens it to 0.
			card.SetLocalX((cameraScreenRect.width + sizePadding + panOffset) * directionScalerIn);
			cardTween = card.TweenLocalXPosition(0, slideInTween.duration * durationScaler, slideInTween.easeType, null, updateType).DontKillOnLoad();
		} else {
			card.SetLocalY((cameraScreenRect.height + sizePadding + panOffset) * directionScalerIn);
			cardTween = card.TweenLocalYPosition(0, slideInTween.duration * durationScaler, slideInTween.easeType, null, updateType).DontKillOnLoad();
		}


		// The outgoing camera pans toward the side the card came from by the scaled width, e.g.
		// +18 for width 20 and In=1.
		if (slideCamera && panCamera != null) {
			Go.killAllTweensWithTarget(panCamera.transform);
			
			if (horizontal) {
				Vector3 p = panCamera.transform.position.AddX(cameraScreenRect.width * cameraPanMoveScaler * directionScalerIn);
				panCamera.transform.TweenXPosition(p.x, slideInTween.duration * durationScaler, slideInTween.easeType, null, updateType).DontKillOnLoad();
			} else {
				Vector3 p = panCamera.transform.position.AddY(cameraScreenRect.height * cameraPanMoveYScaler * directionScalerIn);
				panCamera.transform.TweenYPosition(p.y, slideInTween.duration * durationScaler, slideInTween.easeType, null, updateType).DontKillOnLoad();
			}
		}

		// Horizontal moves play the in sound and vertical moves the down sound, whatever the sign.
		this.SFXTrigger(horizontal ? transitionInSFX : transitionDownSFX);

		// Waits only on the card tween; the camera tween has the same duration.
		while (cardTween.state == GoTweenState.Running) {
			yield return null;
		}
	}

	IEnumerator SlideOut() {
		// Always independent of Time.timeScale here, unlike SlideIn, which can pick Manual.
		GoUpdateType updateType = GoUpdateType.TimeScaleIndependentUpdate;

		// Clears leftover card tweens so the exit tween is the only one driving the card.
		Go.killAllTweensWithTarget(card);

		GoTween cardTween = null;
		if (horizontal) {
			// Exit target mirrors the entry: with Out=1 the card goes to -28 for the example
			// above, continuing its motion; a reversed outro (Out=-1) sends it to +28.
			cardTween = card.TweenLocalXPosition(-(cameraScreenRect.width + sizePadding + panOffset) * directionScalerOut, slideOutTween.duration * durationScaler, slideOutTween.easeType, null, updateType).DontKillOnLoad();
		} else {
			cardTween = card.TweenLocalYPosition(-(cameraScreenRect.height + sizePadding + panOffset) * directionScalerOut, slideOutTween.duration * durationScaler, slideOutTween.easeType, null, updateType).DontKillOnLoad();
		}

		// slideCamera comes from whether a pan camera was given for the old scene. When it is set,
		// a camera is picked from the new scene, shifted back by the scaled width and tweened to
		// its original position so the scene slides in behind the card.
		if (slideCamera) {
			SelectNextPanCamera();
			LockCamera(panCamera);

			if (panCamera != null) {
				Vector3 camStart = panCamera.transform.position;

				if (horizontal) {
					Vector3 p = camStart.AddX(-cameraScreenRect.width * cameraPanMoveScaler * directionScalerOut);
					panCamera.transform.position = p;

					panCamera.transform.TweenXPosition(camStart.x, slideOutTween.duration * durationScaler, slideOutTween.easeType, null, updateType).DontKillOnLoad();
				} else {
					Vector3 p = camStart.AddY(-cameraScreenRect.height * cameraPanMoveYScaler * directionScalerOut);
					panCamera.transform.position = p;

					panCamera.transform.TweenYPosition(camStart.y, slideOutTween.duration * durationScaler, slideOutTween.easeType, null, updateType).DontKillOnLoad();
				}
			}
		}

		// Cleared here too, because it is not consumed when slideCamera is false and would
		// otherwise carry into the next transition.
		nextPanCamera = null;

		this.SFXTrigger(horizontal ? transitionOutSFX : transitionUpSFX);

		while (cardTween.state == GoTweenState.Running) {
			yield return null;
		}

		UnlockCamera(panCamera);
	}

	/// <summary>
	/// Kills tweens on the camera's transform; a null camera is ignored.
	/// </summary>
	void LockCamera(Camera cam) {
		if (cam == null) return;
		Go.killAllTweensWithTarget(cam.transform);
	}

	void UnlockCamera(Camera cam) {
		if (cam == null) return;
	}

	void Resize() {
		// Depth of the z=0 plane in front of the transition camera, taken from the viewport z of
		// the camera position flattened to z=0.
		float depth = transitionCamera.WorldToViewportPoint(transitionCamera.transform.position.SetZ(0)).z;

		// Viewport corners (0,0) and (1,1) at that depth give the visible world rectangle.
		Vector3 bl = transitionCamera.ViewportToWorldPoint(new Vector3(0,0,depth));
		Vector3 tr = transitionCamera.ViewportToWorldPoint(new Vector3(1, 1, depth));


		cameraScreenRect = Rect.MinMaxRect(bl.x, bl.y, tr.x, tr.y);

		//resize
		background.Scale = shadingOverlay.Scale = new Vector2(cameraScreenRect.width + sizePadding, cameraScreenRect.height + sizePadding);

		// Only the shadows on the leading and trailing edges are shown; with width 20 and padding
		// 4 the side shadows sit at x=-12 and x=+12.
		if (horizontal) {
			leftShadow.gameObject.SetActive(true);
			rightShadow.gameObject.SetActive(true);

			topShadow.gameObject.SetActive(false);
			bottomShadow.gameObject.SetActive(false);

			leftShadow.transform.SetLocalX(cameraScreenRect.width * -0.5f - sizePadding * 0.5f);
			rightShadow.transform.SetLocalX(cameraScreenRect.width * 0.5f + sizePadding * 0.5f);
		} else {
			leftShadow.gameObject.SetActive(false);
			rightShadow.gameObject.SetActive(false);

			topShadow.gameObject.SetActive(true);
			bottomShadow.gameObject.SetActive(true);

			topShadow.transform.SetLocalY(cameraScreenRect.height * 0.5f + sizePadding * 0.5f);
			bottomShadow.transform.SetLocalY(cameraScreenRect.height * -0.5f - sizePadding * 0.5f);
		}
	}

	/// <summary>
	/// Picks the camera in priority order: an explicit nextPanCamera, then the level-select camera,
	/// then the game camera, else null.
	/// </summary>
	void SelectNextPanCamera() {
		if (nextPanCamera != null) {
			panCamera = nextPanCamera;
			nextPanCamera = null;
		} else {
			//try selecting pan camera from level select
			if (LevelSelectController.instance != null) {
				panCamera = LevelSelectController.instance.cameraController.cam;
			} else if (GameController.instance != null) {
				//try selecting pan camera from game controller
				panCamera = GameController.instance.gameCamera;
			} else {
				panCamera = null;
			}
		}
	}

	/// <summary>
	/// Shows either the normal or the alternate text pair, then writes both texts.
	/// </summary>
	public void SetLevelNumbers(string fromLevel, string toLevel = "", bool useAltFont = false) {
		centerTextAlt.GetComponent<MeshRenderer>().enabled = useAltFont;
		nextCenterTextAlt.GetComponent<MeshRenderer>().enabled = useAltFont;

		centerText.GetComponent<MeshRenderer>().enabled = !useAltFont;
		nextCenterText.GetComponent<MeshRenderer>().enabled = !useAltFont;

		tk2dTextMesh c = useAltFont ? centerTextAlt : centerText;
		tk2dTextMesh n = useAltFont ? nextCenterTextAlt : nextCenterText;

		c.text = fromLevel;
		n.text = toLevel;

		// ShowCenter clears skipCenterSlide, so the check below must come after it: an empty
		// toLevel turns the slide back off.
		ShowCenter(true);

		if (string.IsNullOrEmpty(toLevel)) {
			skipCenterSlide = true;
		} else {
			skipCenterSlide = false;
		}
	}

	/// <summary>
	/// A radius of 0 hides the circle; hiding the center also disables the center-text slide.
	/// </summary>
	public void ShowCenter(bool val) {
		circleFade.Radius = val ? circleVisibleRadius : 0;
		skipCenterSlide = !val;
	}

	/// <summary>
	/// Rightward transition that slides the center text from the current level name to the next;
	/// bonus levels use the alternate font, and an empty next name skips the slide.
	/// </summary>
	public static void LevelToLevel(LevelData levelData, Camera panCam, System.Action completeFunc) {
		TransitionCard t = GetTransition();
		t.SetDirection(Dir.Right);
		t.SetPanCamera(panCam);
		t.SetLevelNumbers(levelData.displayName, levelData.NextLevelDisplayName, levelData.type == LevelData.LevelType.Bonus);
		t.sceneLoadFunc = completeFunc;
		t.StartTransition();
	}

	/// <summary>
	/// Downward transition (both signs -1) showing the chosen level's name, or empty text when
	/// level is null.
	/// </summary>
	public static void LevelSelectToLevel(LevelData level, Camera panCam, System.Action completeFunc) {
		TransitionCard t = GetTransition();
		t.SetDirection(Dir.Down);
		t.SetPanCamera(panCam);
		t.SetLevelNumbers(level != null ? level.displayName : string.Empty, string.Empty, level != null && level.type == LevelData.LevelType.Bonus);
		t.sceneLoadFunc = completeFunc;
		t.StartTransition();
	}

	/// <summary>
	/// Upward transition whose outro is reversed, so the card leaves the way it entered.
	/// </summary>
	public static void RestartLevel(LevelData currentLevel, Camera panCamera, System.Action sceneLoadFunc) {
		TransitionCard t = GetTransition();
		t.SetDirection(Dir.Up, true);
		t.SetPanCamera(panCamera);
		t.SetLevelNumbers(currentLevel != null ? currentLevel.displayName : string.Empty, string.Empty, currentLevel != null && currentLevel.type == LevelData.LevelType.Bonus);
		t.sceneLoadFunc = sceneLoadFunc;
		t.StartTransition();
	}

	/// <summary>
	/// Upward transition; with no level data the center circle and text slide are hidden.
	/// </summary>
	public static void ExitLevel(LevelData levelData, Camera panCamera, System.Action sceneLoadFunc) {
		TransitionCard t = GetTransition();
		t.SetDirection(Dir.Up);
		t.SetPanCamera(panCamera);

		if (levelData != null) {
			t.SetLevelNumbers(levelData.displayName, string.Empty, levelData.type == LevelData.LevelType.Bonus);
		} else {
			t.ShowCenter(false);
		}

		t.sceneLoadFunc = sceneLoadFunc;
		t.StartTransition();
	}

	/// <summary>
	/// Upward transition with no pan camera and no center, at half duration; without a camera
	/// SlideOut also skips choosing one from the new scene.
	/// </summary>
	public static void Basic(System.Action sceneLoadFunc) {
		TransitionCard t = GetTransition();
		t.SetDirection(Dir.Up);
		t.SetPanCamera(null);
		t.ShowCenter(false);

		t.durationScaler = 0.5f;

		t.sceneLoadFunc = sceneLoadFunc;
		t.StartTransition();
	}

	/// <summary>
	/// Same as Basic but with a caller-chosen direction, optional reversed outro and optional pan
	/// camera.
	/// </summary>
	public static void BasicDirection(Dir dir, Camera cam, System.Action sceneLoadFunc, bool reverseOutro = false) {
		TransitionCard t = GetTransition();
		t.SetDirection(dir, reverseOutro);
		t.SetPanCamera(cam);
		t.ShowCenter(false);

		t.durationScaler = 0.5f;

		t.sceneLoadFunc = sceneLoadFunc;
		t.StartTransition();
	}

	/// <summary>
	/// Example: Up gives vertical with In=Out=1, and with reverseOutro Out becomes -1; Left gives
	/// horizontal with In=Out=-1.
	/// </summary>
	void SetDirection(Dir dir, bool reverseOutro = false) {
		horizontal = dir == Dir.Left || dir == Dir.Right;
		directionScalerIn = directionScalerOut = dir == Dir.Down || dir == Dir.Left ? -1 : 1;

		if (reverseOutro) {
			directionScalerOut *= -1;
		}
	}

	/// <summary>
	/// A null camera also turns off camera sliding for both the slide-in and the slide-out.
	/// </summary>
	void SetPanCamera(Camera cam) {
		slideCamera = cam != null;
		panCamera = cam;
	}

	/// <summary>
	/// Inspector test entries set the direction and start a sequence after one second, keeping the
	/// current pan camera and callback.
	/// </summary>
	[ContextMenu("Test Mode Horizontal")]
	void TestMode() {
		horizontal = true;
		directionScalerIn = directionScalerOut = 1;
		StartCoroutine(_TestSeq());
	}

	[ContextMenu("Test Mode Horizontal Flipped")]
	void TestMode2() {
		horizontal = true;
		directionScalerIn = directionScalerOut = -1;
		StartCoroutine(_TestSeq());
	}

	[ContextMenu("Test Mode Vertical")]
	void TestMode3() {
		horizontal = false;
		directionScalerIn = directionScalerOut = 1;
		StartCoroutine(_TestSeq());
	}

	[ContextMenu("Test Mode Vertical Flipped")]
	void TestMode4() {
		horizontal = false;
		directionScalerIn = directionScalerOut = -1;
		StartCoroutine(_TestSeq());
	}

	/// <summary>
	/// Flips camera sliding for the next test run and logs the new value.
	/// </summary>
	[ContextMenu("Toggle Slide Camera")]
	void TestMode5() {
		slideCamera = !slideCamera;
		Debug.Log("slide camera: " + slideCamera);
	}

	IEnumerator _TestSeq() {
		yield return new WaitForSeconds(1);
		StartCoroutine(TransitionSequence());
	}

}
