using UnityEngine;

/// <summary>
/// Test bubble that shows the last chat message it was given.
/// </summary>
public class TestChatBubble : MonoBehaviour
{
	public tk2dTextMesh text;

	public void SetMessage(string message)
	{
		text.text = message;
		gameObject.SetActive(true);
	}
}
