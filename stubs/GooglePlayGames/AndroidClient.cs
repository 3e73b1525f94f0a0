// Stand-in for the Play Games plugin's Android client: the device side of the local service in NativeClient.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames.Android {
	internal class AndroidClient : IClientImpl {
		public void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback) {
			var d = NativeClient.Load();
			callback(CommonStatusCodes.Success, new PlayerStats { NumberOfSessions = d.ContainsKey("sessions") ? Convert.ToInt32(d["sessions"]) : 0 });
		}

		public TokenClient CreateTokenClient(string playerId, bool reset) { return new LocalTokenClient(); }

		public PlatformConfiguration CreatePlatformConfiguration() { return new PlatformConfiguration(); }

		// The local service has no OAuth server and no e-mail for its player, so it holds no tokens.
		class LocalTokenClient : TokenClient {
			public void SetRationale(string rationale) { }
			public string GetAccessToken() { return null; }
			public void GetIdToken(string serverClientId, Action<string> idTokenCallback) { idTokenCallback(null); }
			public string GetEmail() { return null; }
			public void GetEmail(Action<CommonStatusCodes, string> callback) { callback(CommonStatusCodes.SignInRequired, null); }
		}
	}
}
