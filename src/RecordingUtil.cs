/*
 * Static recording calls that log each step. isLevelRecording tracks whether a level recording is
 * open, and discardedLastVideo records whether the last video was discarded. StartRecording
 * returns false when Globals disallows screen recording or GameModel disallows recording;
 * otherwise it logs and also returns false. IsRecording and HasRecording return false.
 */
using UnityEngine;

public class RecordingUtil
{
    private static bool LOG = true;

	private static bool discardedLastVideo = false;

    // use this to warm up the recorder
    public static void WarmupRecorder()
    {
        if(LOG)
            Debug.Log("WarmupRecorder");
        StartRecording();
        // Set whatever StartRecording returned.
        discardedLastVideo = true;
    }
	
	public static bool StartRecording()
    {
        if (!Globals.instance.allowScreenRecording)
            return false;
        if(!GameModel.instance.AllowRecording)
        {
            return false;
        }
        
        if(LOG)
            Debug.Log("StartRecording");

        return false;
    }
    
    public static void StopRecording( bool discard = false )
    {
        if (!Globals.instance.allowScreenRecording)
            return;
        
        if(LOG)
            Debug.Log("StopRecording (discard="+discard+")");
    }
    
    public static void PreviewRecording()
    {
        if(LOG)
            Debug.Log("PreviewRecording");
    }

	public static bool DidDiscardLastVideo()
	{
		return discardedLastVideo;
	}

	public static bool IsRecording()
	{
		return false;
	}
	
	public static bool HasRecording()
	{
		return false;
	}

	private static bool isLevelRecording;
	public static bool OnLevelStart()
	{
		// A recording left open from an earlier level is stopped and discarded first; the flag is
		// set only when StartRecording returns true.
		if(isLevelRecording)
			StopRecording(true);
		if(RecordingUtil.StartRecording())
		{
			isLevelRecording = true;
			return true;
		}
		return false;
	}
	public static void OnLevelFail()
	{
		// Fail and win both stop without discarding and close the level recording; with no
		// recording open they do nothing.
		if(!isLevelRecording)
			return;

		CheckRecorder();
		RecordingUtil.StopRecording(false);
		isLevelRecording = false;
	}
	public static void OnLevelWin()
	{
		if(!isLevelRecording)
			return;

		CheckRecorder();
		RecordingUtil.StopRecording(false);
		isLevelRecording = false;
	}
	public static void OnLevelExit()
	{
		// Exit discards an open recording.
		if(isLevelRecording)
		{
			CheckRecorder();
			RecordingUtil.StopRecording(true);
		}
	}

	static void CheckRecorder()
	{
	}
}
