/*
 * Debug shortcuts. UnlockAllLevels marks every level with a non-negative index as completed, then
 * opens the first entry in the level data. ClearProgress wipes the saved data and reloads the
 * Title scene.
 */
using UnityEngine;

public class CheatPlanet : MonoBehaviour
{
    public void UnlockAllLevels()
    {
        foreach (var level in Globals.instance.levelData)
        {
            if (level.index >= 0)
                GameModel.instance.CompleteLevel(level.levelID, true);
        }
        LevelSelectController.LoadAndShowLevel(Globals.instance.levelData[0].levelID);
    }

    public void ClearProgress()
    {
        GameModel.instance.ResetData();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
    }

}
