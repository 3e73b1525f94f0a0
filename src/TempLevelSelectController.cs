using UnityEngine;
using UnityEngine.SceneManagement;

public class TempLevelSelectController : MonoBehaviour {

	public GameObject buttonPrefab;
	public Transform startingPoint;
	public Transform rightEdgePoint;
	public Vector2 spacing;

	// Use this for initialization
	void Start () {
		// How many whole spacing steps fit between the start and right edge, e.g. width 10 over
		// spacing 3 gives 3.33.
		float widthRatio = (rightEdgePoint.position.x - startingPoint.position.x) / spacing.x;
		// Spreads the leftover fraction over the whole steps so buttons fill the width: spacing 3
		// becomes 3.33, and 3 steps span 10.
		// A width below one spacing floors to zero and divides by zero.
		spacing.x += (widthRatio - Mathf.Floor(widthRatio)) * spacing.x / Mathf.Floor(widthRatio);
		// One button per level, left to right, starting a new row below once past the right edge.
		Vector3 pos = startingPoint.position;
		foreach (LevelData level in Globals.instance.levelData) {
			if (pos.x > rightEdgePoint.position.x + 0.01f) {
				pos = new Vector3(startingPoint.position.x, pos.y - spacing.y, pos.z);
			}
			MakeButton(level.index, level.sceneName, pos);
			pos.x += spacing.x;
		}
		// The prefab stays in the scene as a template, so it is hidden and only clones are shown.
		buttonPrefab.SetActive(false);
	}

	private void MakeButton(int index, string name, Vector3 pos){
		GameObject buttonObj = (GameObject)GameObject.Instantiate(buttonPrefab, pos, Quaternion.identity);
		LevelSelectButton button = buttonObj.GetComponent<LevelSelectButton>();
		button.controller = this;
		button.SetData(index, name);

	}
	
	public void SelectLevel(string sceneName){
		SceneManager.LoadScene(sceneName);
	}

}
