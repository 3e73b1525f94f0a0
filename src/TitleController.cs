/*
 * Runs the title screen and its opening cut animation. Awake and Start prepare audio, saves and
 * the circle fader, and switch off the game's input and camera, so nothing splits until play is
 * pressed. OnClickPlay starts PlaySequence, which hides both play buttons, runs up to three
 * scripted cuts through DoCut, fades out and hands over in NextSceneLogic. SplitValue separately
 * pushes the current split apart by the change in its value.
 */
using UnityEngine;
using System.Collections;

public class TitleController : MonoBehaviour {
	public Fader fader;
	public CircleFader circleFader;
	public GameController gameController;
	/// <summary>
	/// Scales each SplitValue change into a shift distance; PlaySequence also passes half of it to
	/// DoCut as the shift amount of each scripted cut.
	/// </summary>
	public float splitAmount = 1f;
	public Transform cutOne;
	public Transform cutTwo;
	public Transform cutThree;
	public Transform cutFour;
	public Transform cutFive;
	public Transform cutSix;
	public float splitPushAmount = 15f;
	public float splitPushDelay = 0.5f;
	public float splitPush2Amount = 15f;
	public float splitPush3Amount = 15f;
	public float postSplitWait = 1f;
	public ShiftInputManager input;
	public tk2dTextMesh playButton;
	public tk2dTextMesh playButtonDesktop;

	public SuperSimpleTweenSettings splitTween;
	public SuperSimpleTweenSettings splitPushTween;
	public SuperSimpleTweenSettings splitPushTween2;
	public SuperSimpleTweenSettings splitPushTween3;

	public tk2dTextMesh disclaimerText;
	public bool playDemoCuts = false;
	public Texture2D googlePlaySaveTexture;

	/// <summary>
	/// PlaySequence runs the three scripted cuts only while this is zero.
	/// </summary>
	private int hasDoneManualCut = 0;
	bool doAutoCuts = true;
	float val;
	/// <summary>
	/// Last value given to SplitValue, so each set applies only the change since the previous one.
	/// </summary>
	float lastVal;
	float countdown = 2f;

	void Awake(){
		AudioLibrary.EnsureTatSetup();
		if (circleFader != null) {
			circleFader.Radius = 0f;
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		TransitionCard.Preload();
		CloudBuildData.Init();
	}

	void Start() {
		GameModel.startedFromTitle = true;
		GameModel.instance.OnTitleStart();
		AudioLibrary.UpdateMute();
		if (googlePlaySaveTexture != null)
			GPSavedGameUtil.SetSaveTexture(googlePlaySaveTexture);
		CloudSaveUtil.Init();
		
		// Switches off cutting input, the input system and camera control, so the player cannot
		// cut or move the view on the title; the scripted cuts call the split manager directly
		// instead.
		gameController.splitManager.input.enabled = false;
		gameController.inputSystem.InputEnabled = false;
		gameController.inputSystem.enabled = false;
		gameController.cameraController.enabled = false;
		
		if (circleFader != null) {
			circleFader.FadeIn(true);
		}
	}

	public void SocialLogin() {
		SocialUtil.TitleLogin();
	}
	
	void Update() {
	}

	void OnClickPlay() {
		doAutoCuts = false;
		GameController.instance.inputSystem.preventClick = true;
		AudioLibrary.sfx(AudioLibrary.instance.uiClick);
		StartCoroutine(PlaySequence());
	}

	public float SplitValue {
		get {
			return val;
		}
		
		// Only the change since the last set moves the split. Example: with splitAmount 1, setting
		// 0 then 0.3 gives delta 0.3, so one side shifts +0.3 along split.normal and the other
		// -0.3. Setting 0.5 next adds 0.2 each way. With no current split lastVal still updates,
		// and that delta is lost.
		set {
			val = value;
			float delta = val - lastVal;
			lastVal = val;
			SplitData split = gameController.splitManager.CurrentSplit;
			if (split != null) {
				Vector2 dir = split.normal * delta * splitAmount;
				input.PerformShift(split, true, dir, Vector2.zero);
				input.PerformShift(split, false, -dir, Vector2.zero);
			}
		}
	}
	
	IEnumerator PlaySequence(){
		playButton.GetComponent<tk2dUIItem>().enabled = false;
		playButton.TweenAlpha (0f, 0.3f, GoEaseType.ExpoOut);
		playButtonDesktop.GetComponent<tk2dUIItem>().enabled = false;
		playButtonDesktop.TweenAlpha (0f, 0.3f, GoEaseType.ExpoOut);

		// A marker pair is cut only if both markers are active in the hierarchy, and each cut
		// finishes all of its tweens before the next one begins.
		if (hasDoneManualCut == 0) {
			if (cutOne.gameObject.activeInHierarchy && cutTwo.gameObject.activeInHierarchy) {
				yield return StartCoroutine (DoCut (cutOne.position, cutTwo.position, splitAmount * .5f));
			}
			if (cutThree.gameObject.activeInHierarchy && cutFour.gameObject.activeInHierarchy) {
				yield return StartCoroutine (DoCut (cutThree.position, cutFour.position, splitAmount * .5f));
			}
			if (cutFive.gameObject.activeInHierarchy && cutSix.gameObject.activeInHierarchy) {
				yield return StartCoroutine (DoCut (cutFive.position, cutSix.position, splitAmount * .5f));
			}
		}
		
		yield return new WaitForSeconds(postSplitWait);
		
		float fadeStart = Time.realtimeSinceStartup;
		if (circleFader != null) {
			circleFader.FadeOut(true);
		}
		
		float fadeDuration = 1f;
		// The wait fills out the rest of the fade duration, so the fade completes before the next
		// scene loads.
		float elapsed = Time.realtimeSinceStartup - fadeStart;
		if (elapsed < fadeDuration) {
			yield return new WaitForSeconds(fadeDuration - elapsed);
		}
		
		PlayerPrefs.SetInt("seenTitle", 1);
		NextSceneLogic();
	}
	
	/// <summary>
	/// A player who has not completed the first level is sent straight into it; otherwise the level
	/// select logic decides.
	/// </summary>
	void NextSceneLogic() {
		if(!GameModel.instance.HasCompletedLevel(Globals.instance.levelData[0].levelID)) {
			GameController.PlayLevel(Globals.instance.levelData[0]);
		}
		else {
			NextSceneLevelSelect();
		}
	}
		
	/// <summary>
	/// Static so it can be called without a title controller. When the farthest unlocked level is
	/// the first one, that level is played directly instead of opening the level select on it.
	/// </summary>
	public static void NextSceneLevelSelect() {
		string levelID = GameModel.instance.FarthestUnlockedLevel();
		if(levelID == Globals.instance.levelData[0].levelID) {
			GameController.PlayLevel(Globals.instance.levelData[0]);
		}
		else {
			LevelSelectController.LoadAndShowLevel(levelID, false);
		}
	}
	
	/// <summary>
	/// Performs one scripted cut: previews the fold line from start to end, splits along it and,
	/// after 0.2 seconds, tweens the split manager's current split. The first shift runs only for a
	/// non-zero amount and each push tween only for a positive duration; every step is waited out
	/// before the next starts.
	/// </summary>
	IEnumerator DoCut(Vector3 start, Vector3 end, float amount){
		gameController.splitManager.previewer.BeginPreviewing(start, end);
		gameController.splitManager.previewer.UpdateFoldLines((Vector2)start, (Vector2)end, 0f);
		gameController.splitManager.previewer.EndPreviewing (1f, false);
		gameController.splitManager.Split((Vector2)start, (Vector2)end, false);
			
		yield return new WaitForSeconds(0.2f);
		input.CancelTweens();
		if (Mathf.Abs(amount) > 0f) {
			input.ShiftTween(gameController.splitManager.CurrentSplit, true, splitTween.duration, splitTween.easeType, amount, 0f);
			yield return new WaitForSeconds(splitTween.duration);
		}
		if (splitPushDelay > 0f)
			yield return new WaitForSeconds(splitPushDelay);
		if (splitPushTween.duration > 0f) {		
			input.ShiftTween(gameController.splitManager.CurrentSplit, true, splitPushTween.duration, splitPushTween.easeType, amount, splitPushAmount);
			yield return new WaitForSeconds(splitPushTween.duration);
		}
		if (splitPushTween2.duration > 0f) {
			input.ShiftTween(gameController.splitManager.CurrentSplit, true, splitPushTween2.duration, splitPushTween2.easeType, amount, splitPush2Amount);
			yield return new WaitForSeconds(splitPushTween2.duration);
		}
		if (splitPushTween3.duration > 0f) {
			input.ShiftTween(gameController.splitManager.CurrentSplit, true, splitPushTween3.duration, splitPushTween3.easeType, amount, splitPush3Amount);
			yield return new WaitForSeconds(splitPushTween3.duration);
		}
	}


}
