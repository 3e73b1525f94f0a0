/*
 * Keeps one persistent desktop cursor object that swaps the cursor texture and hotspot while the
 * left mouse button is held. EnsureInstance spawns it from Globals, unless DemoUtil.useFollowHand
 * is set, in which case it hides the cursor instead.
 */
using UnityEngine;

public class MouseCursorUtil : MonoBehaviour
{
	static MouseCursorUtil instance;
	public Texture2D normalCursor;
	public Texture2D pressCursor;
	public Vector2 hotspot;
	public Vector2 pressHotspot;

	public static void EnsureInstance()
	{
		if(PlatformDetector.IsDesktop() && instance == null)
		{
            if(!DemoUtil.useFollowHand)
			    Instantiate(Globals.instance.mouseCursorUtil, Vector3.zero, Quaternion.identity);
            else
            {
                Cursor.visible = false;
            }
		}
	}
	
	void Awake()
	{
		// A duplicate destroys itself, so only one instance survives scene loads; on non-desktop
		// platforms the instance stays but its Update is disabled.
		if(instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			if(PlatformDetector.IsDesktop())
			{
				SetState(false);
			}
			else
			{
				enabled = false;
			}
		}
	}

	private void SetState(bool pressed)
	{
		Cursor.SetCursor(pressed ? pressCursor : normalCursor,
		                 pressed ? pressHotspot : hotspot,
		                 CursorMode.Auto);
	}
	
	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			SetState(true);
		}
		if(Input.GetMouseButtonUp(0))
		{
			SetState(false);
		}
	}
}
