// The title scene: the gameplay rig with its input off, a strip of terrain, the markers of the
// scripted cuts, and the Play buttons wired to the TitleController.
using UnityEngine;

public static class TitleScene
{
	public static void Build()
	{
		// isTitle is true for this rig.
		GameController game = Rig.Build(true);
		GameObject world = Make.Obj("World");
		// The ground's top is at y -3. The hill is a triangle on it, 6 wide with its peak at (-5,
		// 0).
		Make.Ground("Ground", world.transform, Make.Box(-16f, -9f, 16f, -3f));
		Make.Ground("Hill", world.transform, new Vector2(-8f, -3f), new Vector2(-5f, 0f), new Vector2(-2f, -3f));
		Make.Music(MusicSoundBank.TrackList.Menu);
		GameObject title = Make.Obj("Title");
		Transform[] cuts = new Transform[6];
		// The cut ends lie above or below the terrain, at y 9 or -10.
		Vector2[] ends = { new Vector2(-4f, 9f), new Vector2(-3f, -10f), new Vector2(3f, -10f), new Vector2(5f, 9f), new Vector2(0f, 9f), new Vector2(0f, -10f) };
		for (int i = 0; i < 6; i++)
		{
			cuts[i] = Make.Obj("Cut" + (i + 1), title.transform, ends[i].x, ends[i].y).transform;
			// Only the first four cut markers start active, so cuts five and six begin off.
			cuts[i].gameObject.SetActive(i < 4);
		}
		title.Add<TitleController>(t =>
		{
			t.gameController = game;
			// This hands over the rig's shift input manager.
			t.input = game.splitManager.input;
			t.cutOne = cuts[0];
			t.cutTwo = cuts[1];
			t.cutThree = cuts[2];
			t.cutFour = cuts[3];
			t.cutFive = cuts[4];
			t.cutSix = cuts[5];
			t.splitAmount = 0.2f;
			t.splitPushAmount = 0.5f;
			t.splitPushDelay = 0.2f;
			t.splitTween.duration = t.splitPushTween.duration = 0.5f;
			t.splitPushTween2.duration = t.splitPushTween3.duration = 0f;
			t.playButton = Button("Play", title, 0f, -1f);
			t.playButtonDesktop = Button("PlayDesktop", title, 0f, -2f);
		});
		Make.Wake();
	}

	static tk2dTextMesh Button(string name, GameObject target, float x, float y)
	{
		tk2dTextMesh text = Make.Text(name, target.transform, "PLAY", x, y);
		// The click goes as an OnClickPlay message to the Title object, which holds the
		// TitleController.
		text.gameObject.Add<tk2dUIItem>(b => { b.sendMessageTarget = target; b.SendMessageOnClickMethodName = "OnClickPlay"; });
		return text;
	}
}
