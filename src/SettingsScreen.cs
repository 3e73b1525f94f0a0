/*
 * Runs the settings menu as an additively loaded scene: the static Open loads it, Awake lays out
 * the enabled options in a centered column, sizes the button backdrop to fit, and slides the panel
 * in. Closing goes through OnClickClose, which turns off UI input, plays the out tweens, waits
 * their duration, then Close saves, notifies the level select screen and unloads the scene. Static
 * inst and isOpen mark the live instance so TryClose can reach it from other code. Option click
 * handlers flip GameModel flags and refresh the matching check marks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;


public class SettingsScreen : MonoBehaviour
{
    /// <summary>
    /// Set at the end of Awake and cleared in Close; while it is null TryClose does nothing.
    /// </summary>
    private static SettingsScreen inst;

    public static bool isOpen = false;

    public Camera settingsCamera;
    public tk2dSprite backgroundSprite;

    public Transform buttonContainer;
    public GameObject closeButton;

    /// <summary>
    /// Step between consecutive options; Awake spaces options by it from the camera position, and
    /// its y magnitude sizes the backdrop.
    /// </summary>
    public Vector3 offsetPerOption = new Vector3(0f, 1f, 0f);

    public tk2dTextMesh buildDataText;

    public GameObject creditsOption;

    public GameObject resolutionOption;

    public GameObject twitchOption;
    public tk2dUITextInput twitchTextInput;

    public ResolutionSwitchControls resolutionSwitcher;

    public GameObject controlsOption;

    public GameObject quitOption;

    public GameObject gpgsOption;
    public GameObject gpgsControllerIcon;
    public tk2dTextMesh gpgsText;

    public string signInText;
    public string signOutText;

    public GameObject recordingOption;
    public GameObject recordingOptionCheck;

    public GameObject achievementsOption;

    public GameObject batterySaverOption;
    public GameObject batterySaverCheck;

    public GameObject audioOption;
    public GameObject musicCheck;
    public GameObject sfxCheck;

    /// <summary>
    /// Filled by ActivateValidOptions; null entries are dropped in Awake before layout.
    /// </summary>
    List<GameObject> activeOptions;

    public float buttonBackgroundPaddingY = 1f;

    public SuperSimpleTweenSettings transitionInTween;
    public SuperSimpleTweenSettings transitionOutTween;

    private bool wasRecordingActive;

    public tk2dSlicedSprite buttonBackgroundSprite;

    /// <summary>
    /// Local y the button container starts from when opening and moves to (negated) when closing.
    /// </summary>
    private const float screenSlideY = 6.5f;

    public static void TryClose() {
        if (inst != null) {
            inst.OnClickClose();
        }
    }

	void Awake () {
        activeOptions = new List<GameObject>();

        wasRecordingActive = GameModel.instance.AllowRecording;

        // Test mode!
        if (LevelSelectController.instance == null) {
            // Without a level select controller nothing is drawn underneath, so the camera clears
            // to a solid color.
            settingsCamera.clearFlags = CameraClearFlags.SolidColor;
            Debug.Log("Settings not loaded additively - going into test mode.");
        }
        ActivateValidOptions();
        // The index steps back after RemoveAt so the element that shifted into slot i is also
        // checked; gpgsOption may be null, since ActivateValidOptions null-checks it.
        for (int i = 0; i < activeOptions.Count; i++) {
            if (activeOptions[i] == null) {
                activeOptions.RemoveAt(i);
                i--;
            }
        }

	    Vector3 cameraPos = settingsCamera.transform.position;
	    // Starts half the column's span before the camera so the column is centered: with 4
	    // options and offset (0,1,0) the first sits 1.5 below the camera and the last 1.5 above.
	    Vector3 itemPos = cameraPos - (activeOptions.Count - 1) * offsetPerOption * 0.5f;
	    foreach (var option in activeOptions) {
	        option.SetActive(true);
	        option.transform.position = itemPos;
	        itemPos += offsetPerOption;
	    }

        // Height is option count times |offset.y| scaled by 100, plus padding at both ends; 4
        // options at y 1 with padding 1 gives 402.
        buttonBackgroundSprite.dimensions = buttonBackgroundSprite.dimensions.SetY(
            (activeOptions.Count*Mathf.Abs(offsetPerOption.y))*100f + buttonBackgroundPaddingY*2f
        );

        TransitionIn();

        // Registered only after layout and the opening tween have started.
        isOpen = true;
        inst = this;
    }

    /// <summary>
    /// Hides every option, then queues achievements, audio, credits and gpgs, and that order is
    /// their order along offsetPerOption; the Update calls sync check marks and the sign-in label
    /// with GameModel and the login state.
    /// </summary>
    void ActivateValidOptions() {
        achievementsOption.SetActive(false);
        batterySaverOption.SetActive(false);
        audioOption.SetActive(false);
        resolutionOption.SetActive(false);
        recordingOption.SetActive(false);
        twitchOption.SetActive(false);
        creditsOption.SetActive(false);
        quitOption.SetActive(false);
        if (controlsOption != null)
            controlsOption.SetActive(false);
        if (gpgsOption != null)
            gpgsOption.SetActive(false);

        activeOptions.Add(achievementsOption);

        activeOptions.Add(audioOption);

        activeOptions.Add(creditsOption);

        activeOptions.Add(gpgsOption);

        UpdateAudio();
        UpdateBatterySaver();
        UpdateGPGSStatus();

        if (!activeOptions.Contains(creditsOption))
            activeOptions.Add(creditsOption);
    }

    void TransitionIn() {
        OpenScreenTweens(buttonContainer, backgroundSprite, closeButton, transitionInTween);
    }

    /// <summary>
    /// Final teardown, reached from CloseSequence after the out tween; the save happens before the
    /// level select screen is told and the scene unloads.
    /// </summary>
    public void Close() {
        inst = null;
        isOpen = false;
        GameModel.instance.ForceSave();
        if (LevelSelectController.instance != null)
            LevelSelectController.instance.OnSettingsClosed();
        SceneManager.UnloadSceneAsync("Settings");
    }

    public static void Open()
    {
        AudioLibrary.sfx(AudioLibrary.instance.menuOpen, -1);
        // Additive load keeps the current scene underneath; the new scene's Awake then registers
        // the instance.
        SceneManager.LoadScene("Settings", LoadSceneMode.Additive);
    }

    #region Close Button Logic
    void OnClickClose() {
        // Turning off the UI camera stops further clicks on the menu while it animates out.
        settingsCamera.GetComponent<tk2dUICamera>().enabled = false;
        AudioLibrary.sfx(AudioLibrary.instance.menuClose, -1);
        StartCoroutine(CloseSequence());
    }

    /// <summary>
    /// Kills running tweens on all three targets first so a close in progress does not fight the
    /// open; the container jumps to screenSlideY and slides to 0, the background fades from 0 to 1
    /// and the close button fades in, all on unscaled time.
    /// </summary>
    public static void OpenScreenTweens(Transform buttonContainer, tk2dSprite backgroundSprite, GameObject closeButton, SuperSimpleTweenSettings tweenSettings) {
        Go.killAllTweensWithTarget(buttonContainer);
        Go.killAllTweensWithTarget(backgroundSprite);
        Go.killAllTweensWithTarget(closeButton);
        buttonContainer.SetLocalY(screenSlideY);
        buttonContainer.TweenLocalYPosition(0, tweenSettings.duration, tweenSettings.easeType, null, GoUpdateType.TimeScaleIndependentUpdate);
        backgroundSprite.Alpha = 0;
        backgroundSprite.TweenAlpha(1, tweenSettings.duration, tweenSettings.easeType, 0f, GoUpdateType.TimeScaleIndependentUpdate);
        closeButton.FadeOutSprites(0);
        closeButton.FadeInSprites(tweenSettings.duration, tweenSettings.easeType);
    }

    /// <summary>
    /// Unlike the open, no start values are reset: the container slides from wherever it is to
    /// -screenSlideY while the background and close button fade out.
    /// </summary>
    public static void CloseScreenTweens(Transform buttonContainer, tk2dSprite backgroundSprite, GameObject closeButton, SuperSimpleTweenSettings tweenSettings) {
        Go.killAllTweensWithTarget(buttonContainer);
        Go.killAllTweensWithTarget(backgroundSprite);
        Go.killAllTweensWithTarget(closeButton);
        buttonContainer.TweenLocalYPosition(-screenSlideY, tweenSettings.duration, tweenSettings.easeType, null, GoUpdateType.TimeScaleIndependentUpdate);
        backgroundSprite.TweenAlpha(0, tweenSettings.duration, tweenSettings.easeType, 0f, GoUpdateType.TimeScaleIndependentUpdate);
        closeButton.FadeOutSprites(tweenSettings.duration, tweenSettings.easeType);
    }

    IEnumerator CloseSequence() {
        closeButton.FadeOutSprites(transitionOutTween.duration, transitionOutTween.easeType);
        if (LevelSelectController.instance != null)
            LevelSelectController.instance.OnSettingsStartClosing(transitionOutTween.duration);
        CloseScreenTweens(buttonContainer, backgroundSprite, closeButton, transitionOutTween);
        
        // Close waits for the same duration the out tweens use, so the scene unloads once the
        // animation has had its time.
        yield return new WaitForSeconds(transitionOutTween.duration);
        Close();
    }
    #endregion

    #region On Click Events
    void UpdateRecording() {
        recordingOptionCheck.SetActive(GameModel.instance.AllowRecording);
    }

    void OnClickRecording() {
        GameModel.instance.AllowRecording = !GameModel.instance.AllowRecording;
        // Recording and battery saver are saved at once; the audio mute toggles are saved only by
        // the ForceSave in Close.
        GameModel.instance.ForceSave();
        UpdateRecording();
    }

    void OnClickMusic() {
        GameModel.instance.MuteMusic = !GameModel.instance.MuteMusic;
        // AudioLibrary applies the new flag before the checks refresh; a visible check means that
        // channel is not muted.
        AudioLibrary.UpdateMute();
        UpdateAudio();
    }

    void OnClickSFX() {
        GameModel.instance.MuteSFX = !GameModel.instance.MuteSFX;
        AudioLibrary.UpdateMute();
        UpdateAudio();
    }

    void UpdateAudio() {
        musicCheck.SetActive(!GameModel.instance.MuteMusic);
        sfxCheck.SetActive(!GameModel.instance.MuteSFX);
    }

    void UpdateBatterySaver() {
        batterySaverCheck.SetActive(GameModel.instance.BatterySaver);
    }

    void OnClickBatterySaver() {
        GameModel.instance.BatterySaver = !GameModel.instance.BatterySaver;
        GameModel.instance.ForceSave();
        UpdateBatterySaver();
    }

    void OnClickCredits() {
        OnClickClose();
        LevelSelectController.instance.LoadCredits();
    }

    /// <summary>
    /// When not signed in, the achievements UI opens only after a successful login; on failure
    /// nothing is shown.
    /// </summary>
    void OnClickAchievements() {
        if(Social.localUser != null && Social.localUser.authenticated){
            Social.ShowAchievementsUI();
        }
        else {
            SocialUtil.Login((bool success) => {
                if (success) {
                    UpdateGPGSStatus();
                    Social.ShowAchievementsUI();
                }
            });
        }
    }

    /// <summary>
    /// Signed-in users are signed out and SignedOut is set; otherwise a login is tried, SignedOut
    /// is cleared whatever the outcome, and the label refreshes only on success.
    /// </summary>
    void OnClickGPGSSignIn() {
        Debug.Log("GPGSButton");
        if (Social.localUser.authenticated) {
            Debug.Log("SignOut");
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            GameModel.instance.SignedOut = true;
            UpdateGPGSStatus();
        } else {
            Debug.Log("SignIn");
            SocialUtil.Login( (bool success) => {
                GameModel.instance.SignedOut = false;
                if (success) {
                    UpdateGPGSStatus();
                }
            });
        }
    }

    /// <summary>
    /// Shows the sign-out text while authenticated and the sign-in text otherwise, both passed
    /// through Localize.
    /// </summary>
    void UpdateGPGSStatus() {
        if (Social.localUser != null && Social.localUser.authenticated) {
            gpgsText.text = signOutText.Localize();
        } else {
            gpgsText.text = signInText.Localize();
        }
    }

    void OnClickControls() {
    }

    void OnClickQuit() {
        QuitUtil.TryQuit();
    }

    void OnClickBuildData() {
    }

    void SetupTwitchOption() {
        twitchTextInput.Text = GameModel.instance.TwitchChannel;
        twitchTextInput.OnTextChange += OnTwitchChange;
    }

    /// <summary>
    /// Each change copies the whole input text into GameModel; saving waits for the ForceSave in
    /// Close.
    /// </summary>
    void OnTwitchChange(tk2dUITextInput input) {
        GameModel.instance.TwitchChannel = twitchTextInput.Text;
    }
    #endregion
}
