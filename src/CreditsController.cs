using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Runs the credits scene. After the roll, or when the player leaves, it opens the level select:
/// with the bonus unlock when the credits came at the end of the game and bonus levels are still
/// locked, else at the farthest level.
/// </summary>
public class CreditsController : MonoBehaviour
{
	private static bool hasPostgameStuff;

	public float creditsDuration = 30f;
	[Tooltip("Optional: the credits' own split manager, to report whether the player cut the credits.")]
	public SplitManager splitManager;

	bool didManualCuts;
	bool exiting;

	public static void Load(bool hasPostgameStuff)
	{
		CreditsController.hasPostgameStuff = hasPostgameStuff;
		SceneManager.LoadScene(Scenes.CREDITS);
	}

	IEnumerator Start()
	{
		AnalyticsTracker.OnStartEndCredits();
		if (splitManager != null)
		{
			splitManager.OnPerformSplit += split => didManualCuts = true;
		}
		yield return new WaitForSeconds(creditsDuration);
		Exit();
	}

	void OnClickExit()
	{
		Exit();
	}

	void Exit()
	{
		if (exiting)
		{
			return;
		}
		exiting = true;
		AnalyticsTracker.OnFinishEndCredits(didManualCuts);
		if (hasPostgameStuff)
		{
			LevelSelectController.LoadForPostCredits();
		}
		else
		{
			LevelSelectController.LoadToFurthestLevel();
		}
	}
}
