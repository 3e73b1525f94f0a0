using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a brute force optimization system where all objects that we want to eventually have on the scene (camera, player, etc) get deactivated.
/// Then, each frame they get activated until they are ready. This is quite useful in avoiding frame hitching with certain objects.
/// </summary>
public class SceneWakerUpper : MonoBehaviour
{
    public bool forceSingleFrames;
    public GameObject[] OnCompleteHandlers;
    public GameObject[] deactivatedObjects;
    public GameObject[] activateObjectsOnBuild;
    public List<GameObject> excludedObjects;
    public bool isBuilt;
    public float loadFrameThreshold = 0.05f;

    private FastList<GameObject> deactivatedObjectsList;
    private int numActivationPasses;
    private bool frameDelay;

    private void Awake()
    {
        if (isBuilt)
        {
            // Only a built scene wakes the listed objects; otherwise the list is empty and the
            // component just completes.
            deactivatedObjectsList = new FastList<GameObject>(ref deactivatedObjects);
            numActivationPasses = 1;
            enabled = true;
        }
        else
        {
            deactivatedObjectsList = new FastList<GameObject>(0);
            enabled = true;
        }
    }

    private void Start()
    {
        // With nothing listed, completion happens at once in Start, skipping Update's extra frame.
        if (deactivatedObjects == null || deactivatedObjects.Length == 0)
        {
            HandleOnComplete();
        }
    }

    private void HandleOnComplete()
    {
        foreach (var hanblerObj in OnCompleteHandlers)
        {
            hanblerObj.SendMessage("PostWakeupStart", SendMessageOptions.DontRequireReceiver);
        }

        // Deactivating itself stops Update once PostWakeupStart has been sent.
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (deactivatedObjectsList.length == 0)
        {
            // Waits one more frame after the last activation before notifying the handlers.
            if (!frameDelay)
            {
                frameDelay = true;
            }
            else
            {
                HandleOnComplete();
            }
            return;
        }

        var realStart = Time.realtimeSinceStartup;

        while (deactivatedObjectsList.length > 0)
        {
            // Objects wake from the end of the array first.
            var wakingObj = deactivatedObjectsList.Pop();
            deactivatedObjectsList[deactivatedObjectsList.length] = null;
            wakingObj.SetActive(true);
            var frameTime = Time.realtimeSinceStartup - realStart;

            // Keeps activating until one frame has spent loadFrameThreshold seconds (0.05 = 50
            // ms), then resumes next frame. At least one object wakes per frame.
            if (frameTime > loadFrameThreshold || forceSingleFrames)
            {
                numActivationPasses++;
                break;
            }
        }
    }

}
