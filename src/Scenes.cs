/*
 * Scene names for loading by string, so callers use a constant instead of retyping a name; the win
 * screen's restart loads the title entry.
 */
using UnityEngine;

/// <summary>
/// Every member is a compile-time const, so its value is copied into each place that uses it. Each
/// string must equal a scene name known to the build for SceneManager.LoadScene to find it.
/// </summary>
public class Scenes {
	/// <summary>
	/// These six values carry no Level_ or Test_ prefix, unlike every later entry.
	/// </summary>
	public const string TITLE = "Title";
	public const string LEVEL_SELECT = "LevelSelect";
	public const string SETTINGS = "Settings";
	public const string CREDITS = "Credits";
	public const string SHIPBRIDGE = "Ship_Bridge";
	public const string WIN_GAME = "WinGame";
	/// <summary>
	/// Each underscore-separated part of the value is upper-cased and joined directly, while words
	/// inside a camel-case part are split by underscores, so Level_Simple_GetOverLedge becomes
	/// LEVELSIMPLEGET_OVER_LEDGE. Only the value reaches the loader; the name is just a label.
	/// </summary>
	public const string LEVELSIMPLEINTRO = "Level_Simple_Intro";
	public const string LEVELSIMPLEDOWN = "Level_Simple_Down";
	public const string LEVELSIMPLEGET_OVER_LEDGE = "Level_Simple_GetOverLedge";
	public const string LEVELSIMPLEANGLE_GAP = "Level_Simple_AngleGap";
	public const string LEVELSIMPLEELEVATE = "Level_Simple_Elevate";
	public const string LEVELSIMPLEENEMY = "Level_Simple_Enemy";
	public const string LEVELSIMPLETRAP_ENEMY = "Level_Simple_TrapEnemy";
	/// <summary>
	/// Entries are not sorted by group: orange, red, water, dynamics and other levels recur further
	/// down, so search by value rather than by position.
	/// </summary>
	public const string LEVELORANGEINTRO = "Level_Orange_Intro";
	public const string LEVELORANGELAVA_FALL = "Level_Orange_LavaFall";
	public const string LEVELORANGEGAP_HOP = "Level_Orange_GapHop";
	public const string LEVELREDINTRO = "Level_Red_Intro";
	public const string LEVELREDLIFT = "Level_Red_Lift";
	public const string LEVELREDDOUBLE_WALL = "Level_Red_DoubleWall";
	/// <summary>
	/// A part holding two capitalised words, OrangeRed, is split the same way, which gives
	/// ORANGE_RED directly followed by the next part.
	/// </summary>
	public const string LEVELORANGE_REDPASS_THROUGH_WALL = "Level_OrangeRed_PassThroughWall";
	public const string LEVELWATERINTRO = "Level_Water_Intro";
	public const string LEVELWATERTUNNEL = "Level_Water_Tunnel";
	public const string LEVELWATERELEVATOR = "Level_Water_Elevator";
	public const string LEVELWATERCLIMB = "Level_Water_Climb";
	public const string LEVELWATERDEEP_DIVE = "Level_Water_DeepDive";
	public const string LEVELWATERWAVE_RIDE = "Level_Water_WaveRide";
	public const string LEVELWATERHIGH_TIDE = "Level_Water_HighTide";
	public const string LEVELDYNAMICSINTRO = "Level_Dynamics_Intro";
	public const string LEVELDYNAMICSOFFSET_ELEVATOR = "Level_Dynamics_OffsetElevator";
	public const string LEVELDYNAMICSTRIPLE_CRUSHER = "Level_Dynamics_TripleCrusher";
	public const string LEVELDYNAMICSSHUFFLE_LIFT = "Level_Dynamics_ShuffleLift";
	public const string LEVELDYNAMICSSHUFFE_BRIDGE = "Level_Dynamics_ShuffeBridge";
	public const string LEVELDYNAMICSWALL_PUSHER = "Level_Dynamics_WallPusher";
	public const string LEVELDYNAMICSFERRIS_WHEEL = "Level_Dynamics_FerrisWheel";
	public const string LEVELSWITCHINTRO = "Level_Switch_Intro";
	public const string LEVELSWITCHCAPACITOR = "Level_Switch_Capacitor";
	public const string LEVELSWITCHDOUBLE_PRESS = "Level_Switch_DoublePress";
	public const string LEVELLASERRECEIVERINTRO = "Level_Laser_Receiver_Intro";
	public const string LEVELLASERRECEIVERTHRU_FLOOR = "Level_Laser_Receiver_ThruFloor";
	public const string LEVELLASERRECEIVERGAP = "Level_Laser_Receiver_Gap";
	public const string LEVELLASERRECEIVERWIDE = "Level_Laser_Receiver_Wide";
	public const string LEVELLASERREFLECTORBLOCKINTRO = "Level_Laser_Reflector_Block_Intro";
	public const string LEVELLASERREFLECTORRECEIVERINTRO = "Level_Laser_Reflector_Receiver_Intro";
	public const string LEVELLASERREFLECTORBLOCKADVANCED = "Level_Laser_Reflector_Block_Advanced";
	public const string LEVELLASERREFLECTORCUT = "Level_Laser_Reflector_Cut";
	public const string LEVELLASERBLOCKINTRO = "Level_Laser_Block_Intro";
	public const string LEVELLASERREFLECTORBOUNCAROO = "Level_Laser_Reflector_Bouncaroo";
	public const string LEVELLASERDYNAMICSCLIMB = "Level_Laser_Dynamics_Climb";
	public const string LEVELWATERVERTICAL_JET = "Level_Water_VerticalJet";
	/// <summary>
	/// Test_ scenes begin here and are interleaved with Level_ scenes below. The test runner takes
	/// its own scene list as strings set in the inspector, not these constants.
	/// </summary>
	public const string TESTWATER = "Test_Water";
	public const string TESTSWITCH = "Test_Switch";
	public const string TESTDYNAMICS = "Test_Dynamics";
	public const string TESTBASE = "Test_Base";
	public const string TESTPERFORMANCE = "Test_Performance";
	public const string LEVELWATERHIGH_DIVE = "Level_Water_HighDive";
	public const string LEVELDYNAMICSSIMPLE_PUSHER = "Level_Dynamics_SimplePusher";
	public const string LEVELROLLINGADVANCED = "Level_Rolling_Advanced";
	public const string TESTDYNAMICSPLATFORM_LASER = "Test_Dynamics_PlatformLaser";
	public const string LEVELDYNAMICSPLATFORM_HOP = "Level_Dynamics_PlatformHop";
	/// <summary>
	/// The PostEffect part becomes POST_EFFECT, and the Test part after it stays a single word.
	/// </summary>
	public const string LEVELPOST_EFFECTTESTALL = "Level_PostEffect_Test_All";
	public const string LEVELPOST_EFFECTTESTBLOOM = "Level_PostEffect_Test_Bloom";
	public const string LEVELROLLINGINTRO = "Level_Rolling_Intro";
	public const string LEVELROLLINGFLY = "Level_Rolling_Fly";
	public const string LEVELADVANCEDELEVATE = "Level_Advanced_Elevate";
	public const string LEVELORANGEBIG_DROP = "Level_Orange_BigDrop";
	public const string LEVELADVANCEDWIDE_GAP = "Level_Advanced_WideGap";
	public const string LEVELSWITCHTRIPLE_PRESS = "Level_Switch_TriplePress";
	public const string LEVELWATERUPSIDE_DOWN = "Level_Water_UpsideDown";
	public const string LEVELLASERDYNAMICSBLOCKERS = "Level_Laser_Dynamics_Blockers";
	public const string LEVELDYNAMICSSLOW_CRUSHER = "Level_Dynamics_SlowCrusher";
	public const string LEVELWATERWHIRLPOOL = "Level_Water_Whirlpool";
	public const string TESTTOUCH_INDENT = "Test_TouchIndent";
	public const string LEVELPOST_EFFECTTESTFAST_BLOOM = "Level_PostEffect_Test_FastBloom";
	public const string TESTDYNAMICSPLATFORM_SLOW_AUTO = "Test_Dynamics_PlatformSlowAuto";
	public const string TESTCRITTERS = "Test_Critters";
	public const string TESTPANNING = "Test_Panning";
	/// <summary>
	/// New scenes can go anywhere in the class; each const stands alone, so position has no effect
	/// on any value.
	/// </summary>
	public const string LEVELLASERBLOCKADVANCED = "Level_Laser_Block_Advanced";
}
