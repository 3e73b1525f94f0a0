// Stand-in for GoKit's enums: ease curves, update loops and tween states.
public enum GoEaseType {
	Linear, LinearClampOvershoot,
	SineIn, SineOut, SineInOut, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, CubicInOut,
	QuartIn, QuartOut, QuartInOut, QuintIn, QuintOut, QuintInOut, ExpoIn, ExpoOut, ExpoInOut,
	CircIn, CircOut, CircInOut, ElasticIn, ElasticOut, ElasticInOut, BackIn, BackOut, BackInOut,
	BounceIn, BounceOut, BounceInOut, BackEaseIn, BackEaseOut
}

public enum GoUpdateType { Update, LateUpdate, FixedUpdate, LateFixedUpdate, TimeScaleIndependentUpdate, Manual }

public enum GoTweenState { Running, Paused, Complete, Destroyed }
