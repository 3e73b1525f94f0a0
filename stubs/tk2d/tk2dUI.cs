// Stand-in for 2D Toolkit's UI: tk2dUIItem raises its events and sends its method names to its
// target; the cameras and text input are plain holders.
using System;
using UnityEngine;

public struct tk2dUITouch {
	public Vector2 position;
}

public class tk2dUIItem : MonoBehaviour {
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "", SendMessageOnUpMethodName = "", SendMessageOnClickMethodName = "", SendMessageOnReleaseMethodName = "";
	public bool isHoverEnabled;
	public event Action OnDown, OnUp, OnClick, OnRelease, OnHoverOver, OnHoverOut;

	public bool IsPressed { get; private set; }
	public tk2dUITouch Touch { get; set; }

	// A press and release over the item: OnDown, OnUp, OnClick, then OnRelease.
	public void SimulateClick() {
		if (!isActiveAndEnabled) return;
		IsPressed = true;
		Raise(OnDown, SendMessageOnDownMethodName);
		IsPressed = false;
		Raise(OnUp, SendMessageOnUpMethodName);
		Raise(OnClick, SendMessageOnClickMethodName);
		Raise(OnRelease, SendMessageOnReleaseMethodName);
	}

	void Raise(Action e, string method) {
		if (e != null) e();
		if (sendMessageTarget != null && !string.IsNullOrEmpty(method))
			sendMessageTarget.SendMessage(method, this, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dUICamera : MonoBehaviour {}

public class tk2dCamera : MonoBehaviour {}

public class tk2dUITextInput : MonoBehaviour {
	string text = "";
	public event Action<tk2dUITextInput> OnTextChange;

	// Setting a different text raises OnTextChange, as typing would.
	public string Text {
		get { return text; }
		set {
			if (text == value) return;
			text = value;
			if (OnTextChange != null) OnTextChange(this);
		}
	}
}
