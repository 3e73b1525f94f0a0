// Stand-in for the Google Universal Analytics plug-in (Analytics, GoogleUniversalAnalytics): no network; each hit
// is recorded in a list.
using System.Collections.Generic;

public class Analytics {
	public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();

	public static void changeScreen(string screenName) {
		gua.screen = screenName;
		gua.sendAppScreenHit(screenName);
	}
}

public class GoogleUniversalAnalytics {
	public string screen;
	public readonly List<string> hits = new List<string>();

	public void sendAppScreenHit(string screenName) { hits.Add("screen " + screenName); }
	public void sendEventHit(string category, string action) { hits.Add("event " + category + " " + action); }
	public void sendUserTimingHit(string category, string variable, int time, string label) { hits.Add("timing " + category + " " + variable + " " + time + " " + label); }
	public void sendExceptionHit(string description, bool isFatal) { hits.Add("exception " + description + " " + isFatal); }
}
