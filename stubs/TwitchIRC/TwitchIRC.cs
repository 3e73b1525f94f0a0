// Stand-in for the TwitchIRC chat component: no network. Sent commands are recorded; only messages fed in
// through Receive reach OnReceiveMessage.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TwitchIRC : MonoBehaviour {
	public readonly List<string> sent = new List<string>();
	public event Action<string, string> OnReceiveMessage;

	public void SendCommand(string cmd) { sent.Add(cmd); }

	public void Receive(string name, string msg) {
		if (OnReceiveMessage != null)
			OnReceiveMessage(name, msg);
	}
}
