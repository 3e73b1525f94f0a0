using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WinGameController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Wipes progress before returning to the title, so the game starts over.
	/// </summary>
	public void OnClickRestart() {
		GameModel.instance.ResetData();
		SceneManager.LoadScene(Scenes.TITLE);
	}
}
