/*
 * Runs the title screen: it shows a localized swipe prompt, fades out a white overlay, and
 * additively loads the level select with its cameras off. It then waits for a fast enough touch
 * drag. That swipe splits the scene along the drag and pushes the camera along the split line
 * while the halves shift apart. It then unloads the Title scene. Input stays off until
 * LoadLevelSelect finishes, and doneSwipe lets the intro start only once.
 */
using UnityEngine;
using System.Collections;

public class SplitTitleInputController : MonoBehaviour
{
    #region State
    public TitleController title;
    #endregion

    public tk2dTextMesh swipeText;
    public SwipeTextAnimation swipeTextAnim;

    public string swipeTextStart;
    public string swipeTextContinue;

    public SceneAudio sceneAudio;
    public AudioListener audioListener;
    public tk2dSprite whiteFader;
    public SuperSimpleTweenSettings textIntroTween = new SuperSimpleTweenSettings(0.5f);
    public SuperSimpleTweenSettings introFader = new SuperSimpleTweenSettings(0.3f);

    public float swipeSpeedThreshold = 0.3f;
    public float cameraTargetFoV = 5f;
    public float pushDelay = 0.2f;
    public SuperSimpleTweenSettings cameraPushTween;
    public SuperSimpleTweenSettings splitPushTween;
    public float splitPushAmount = 10f;
    public float shiftAmount = 0f;

    public GameObject maskTop;
    public GameObject maskBottom;
    public tk2dSprite maskTopSprite;
    public tk2dSprite maskBottomSprite;
    public float norwegianMaskYOffset = 0.30f;
    public float swedishMaskYOffset = 0.15f;

    public float russianMaskYOffset = 0.1f;
    public float frenchMaskYOffset = 0.1f;

    Vector3 touchDownPos;
    Vector3 lastPos;
    VelocityTracker veloTracker;
    bool doneSwipe = false;

    /// <summary>
    /// Picks the start or continue prompt from save state and lays it out at once. The animation
    /// stays disabled until loading is done.
    /// </summary>
    void Awake()
    {
        whiteFader.gameObject.SetActive(true);

        if(GameModel.instance.HasCompletedFirstLevel)
        {
            swipeText.text = swipeTextContinue.Localize();
        }
        else
        {
            swipeText.text = swipeTextStart.Localize();
        }

        swipeTextAnim.ForceUpdate();

        swipeText.GetComponent<SplittableMesh>().hasUV2 = false;
        swipeTextAnim.enabled = false;
    }

    // Use this for initialization
    void Start()
    {
        veloTracker = VelocityTracker.Create(10);
        LanguageTextHacks();
        StartCoroutine(LoadLevelSelect());
    }

    /// <summary>
    /// Norwegian, Swedish and French raise the top mask by their offset and deepen the bounce by
    /// the same amount. Russian only deepens the bounce. German halves the phase step between
    /// characters.
    /// </summary>
    void LanguageTextHacks()
    {
        
        float offset = 0f;

        if (LocalizationManager.CurrentLanguage == SystemLanguage.Norwegian)
        {
            offset = norwegianMaskYOffset;
        }
        else if (LocalizationManager.CurrentLanguage == SystemLanguage.Swedish)
        {
            offset = swedishMaskYOffset;
        }
        else if(LocalizationManager.CurrentLanguage == SystemLanguage.French)
        {
            offset = frenchMaskYOffset;
        }

        if(LocalizationManager.CurrentLanguage == SystemLanguage.Russian)
        {
            // Abs then negation forces a non-positive extra offset whatever the inspector sign;
            // e.g. 0.1 and -0.1 both give -0.1.
            swipeTextAnim.offsetAmountExtra = -Mathf.Abs(russianMaskYOffset);
            swipeTextAnim.ForceUpdate();
        }

        if (LocalizationManager.CurrentLanguage == SystemLanguage.German)
        {
            swipeTextAnim.offetPerChar *= 0.5f;
            swipeTextAnim.ForceUpdate();
        }


        // This is for the latin alphabet
        if (offset != 0f)
        {
            maskTop.transform.localPosition = maskTop.transform.localPosition.AddY(offset);
            swipeTextAnim.offsetAmountExtra = -Mathf.Abs(offset);
            swipeTextAnim.ForceUpdate();
        }
    }

    /// <summary>
    /// Runs in order: fade, configure and load the level select, wait for its instance, then enable
    /// the prompt and input. The level-select cameras are disabled so the title view stays visible
    /// until the swipe.
    /// </summary>
    IEnumerator LoadLevelSelect()
    {
        whiteFader.TweenAlpha(0f, introFader.duration, introFader.easeType);
        yield return new WaitForSeconds(introFader.duration);
        whiteFader.gameObject.SetActive(false);

        if (GameModel.instance.HasCompletedFirstLevel)
        {
            LevelSelectController.ConfigureLoad(LevelSelectController.EntrySequenceType.GotoCurrentLevel, string.Empty);
        }
        else
        {
            LevelSelectController.ConfigureLoad(LevelSelectController.EntrySequenceType.GameStart, string.Empty);
        }

        LevelSelectController.readyToStart = false;
        LevelSelectController.listenerToDestroy = audioListener;
        LevelSelectController.LoadAdditive();

        // Polls each frame until the additively loaded scene sets its instance, since the next
        // line dereferences it.
        while (LevelSelectController.instance == null)
            yield return null;

        LevelSelectController.instance.SetCamerasEnabled(false);

        yield return null;
        yield return null;

        swipeText.GetComponent<SplittableMesh>().unsplitPosition = swipeText.transform.position;
        swipeText.GetComponent<SplittableMesh>().MarkDynamic(true, true);

        yield return null;

        title.SocialLogin();

        sceneAudio.Startup();
        // Touches made before this point are ignored by Update.
        allowInput = true;

        swipeTextAnim.enabled = true;
    }

    bool allowInput = false;
    void Update()
    {
        if (!allowInput)
            return;

        if (doneSwipe)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
            QuitUtil.TryQuit();

        if (TouchUtil.TouchDown(0))
        {
            // Velocity is zeroed on each new touch so a previous drag can't count toward this
            // swipe.
            touchDownPos = TouchUtil.TouchWorldPosition(0, title.gameController.gameCamera, 15f);
            lastPos = touchDownPos;
            veloTracker.Zero();
        }

        if (TouchUtil.IsTouching(0))
        {
             Vector3 pos = TouchUtil.TouchWorldPosition(0, title.gameController.gameCamera, 15f);
             Vector3 delta = pos - lastPos;

             veloTracker.AddValue(delta);

             // The split runs from the current point along the velocity, so its direction matches
             // the swipe.
             if (veloTracker.Get.magnitude > swipeSpeedThreshold)
             {
                Debug.DrawLine(pos, pos + veloTracker.Get * 10, Color.blue, 10);
                StartCoroutine(IntroSequence(pos, pos + veloTracker.Get));
                doneSwipe = true;
             }

             lastPos = pos;
        }
    }

    /// <summary>
    /// Vector3 arguments convert implicitly to Vector2 here, dropping z. The steps are: split, wait
    /// pushDelay, fade the title audio, hand the cameras over to the level select, push the camera
    /// and shift the split, then unload Title once the shift duration has passed.
    /// </summary>
    IEnumerator IntroSequence(Vector2 start, Vector2 end)
    {
        // Lets the prompt finish its current bounce before the animation disables itself.
        swipeTextAnim.stopDoinIt = true;
        SplitManager splitManager = title.gameController.splitManager;

        title.gameController.splitManager.Split(start, end, false);

        yield return new WaitForSeconds(pushDelay);

        // Running tweens on the split input are cancelled before ShiftTween starts a new one
        // below.
        splitManager.input.CancelTweens();

        yield return null;

        sceneAudio.FadeOut(true);

        LevelSelectController.readyToStart = true;
        LevelSelectController.instance.SetCamerasEnabled(true);

        // The controller's own FoV handling is turned off before fieldOfView is tweened.
        title.gameController.cameraController.manageFoV = false;
        Go.to(title.gameController.cameraController.cam, cameraPushTween.duration, 
              Go.GetConfig.floatProp("fieldOfView", cameraTargetFoV).setEaseType(cameraPushTween.easeType));

        Vector3 camPos = title.gameController.cameraController.cam.transform.position;
        Vector3 newPos = (start + end) * 0.5f;

        // The camera targets the split-line point nearest its current position and keeps its own
        // z.
        newPos = splitManager.CurrentSplit.splitLine.GetClosestPoint(camPos);
        newPos.z = camPos.z;

        Go.to(title.gameController.cameraController.cam.transform, cameraPushTween.duration,
              Go.GetConfig.position(newPos).setEaseType(GoEaseType.SineOut));

        splitManager.input.ShiftTween(splitManager.CurrentSplit, true, splitPushTween.duration, splitPushTween.easeType, shiftAmount, splitPushAmount, true);

        yield return new WaitForSeconds(splitPushTween.duration);

        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Title");
    }
}
