using UnityEngine;

/// <summary>
/// The pause menu that GameController creates on pause and shows again on the next pause.
/// </summary>
public class PauseScreen : MonoBehaviour
{
	public void Close()
	{
		gameObject.SetActive(false);
	}
}
