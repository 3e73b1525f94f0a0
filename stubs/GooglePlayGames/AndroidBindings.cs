// Stand-in for the Android Play Services bindings (Com.Google.Android.Gms) that the project's Com/Google files name.
namespace Com.Google.Android.Gms.Common.Api {
	public class Status {
		readonly int statusCode;
		public Status(int statusCode) { this.statusCode = statusCode; }
		public int getStatusCode() { return statusCode; }
		public bool isSuccess() { return statusCode == 0; }
	}

	public class GoogleApiClient { }

	// A result that is already at hand: a callback set on it is answered at once.
	public class PendingResult<R> where R : Result {
		readonly R result;
		public PendingResult(R result) { this.result = result; }
		public void setResultCallback(ResultCallback<R> callback) { callback.onResult(result); }
	}
}

namespace Com.Google.Android.Gms.Games.Stats {
	public interface PlayerStats {
		int getNumberOfSessions();
	}

	public class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult {
		readonly Common.Api.Status status;
		readonly PlayerStats stats;
		public Stats_LoadPlayerStatsResultObject(Common.Api.Status status, PlayerStats stats) { this.status = status; this.stats = stats; }
		public Common.Api.Status getStatus() { return status; }
		public PlayerStats getPlayerStats() { return stats; }
	}
}
