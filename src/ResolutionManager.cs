/*
 * Exposes the display's resolution list and current mode as static properties, and saves each
 * resolution or fullscreen change to PlayerPrefs. Initialize fills resolutionList from
 * Screen.resolutions and must run before CurrentResolutionIndex is used, because both of its
 * accessors index that list.
 */
using UnityEngine;

public class ResolutionManager
{
    public static Resolution[] resolutionList = null;
    private static bool _initialized = false;

	public static void Initialize()
    {
        if (_initialized)
        {
            return;
        }
        resolutionList = Screen.resolutions;
    }
	
	public static int CurrentResolutionIndex
    {
        get
        {
            Resolution cur = CurrentResolution;
            // A match needs equal width, height and refresh rate; -1 means the current mode is not
            // in the list.
            for (int i = 0; i < resolutionList.Length; i++)
            {
                Resolution r = resolutionList[i];
                if (r.width == cur.width && r.height == cur.height && r.refreshRate == cur.refreshRate)
                {
                    return i;
                }
            }
            return -1;
        }
        set
        {
            // value must be a valid index into resolutionList.
            CurrentResolution = resolutionList[value];
        }
    }

    public static Resolution CurrentResolution
    {
        get
        {
            return Screen.currentResolution;
        }
        set
        {
			// A refresh rate of 0 uses the SetResolution overload that omits it.
			if(value.refreshRate != 0) 
            {
	            Screen.SetResolution(value.width, value.height, IsFullscreen, value.refreshRate);
            }
            else
            {
	            Screen.SetResolution(value.width, value.height, IsFullscreen);
            }

			// Width, height and refresh rate are saved, including a rate of 0.
			PlayerPrefs.SetInt ("ResolutionX", value.width);
			PlayerPrefs.SetInt ("ResolutionY", value.height);
			PlayerPrefs.SetInt ("ResolutionRefreshRate", value.refreshRate);
        }
    }

    public static bool IsFullscreen
    {
        get
        {
            return Screen.fullScreen;
        }
        set
        {
            Screen.fullScreen = value;
            PlayerPrefs.SetInt("Fullscreen", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Formats width and height only, e.g. 1920 X 1080.
    /// </summary>
    public static string GetResolutionString(Resolution res)
    {
        return res.width + " X " + res.height;
    }
}
