/*
 * A Unity asset, created from the editor's asset menu, that groups a critter's sound objects.
 * General sounds come first, then jumping, enemy and killer sounds under inspector headers.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DudeSoundLibrary", menuName = "SplitterCritters/DudeSoundLibrary", order = 5)]
public class WalkyDudeAudioLibrary : ScriptableObject
{
	// global
	public TatSoundObject die;
	public TatSoundObject celebrate;
	public TatSoundObject getup;
	public TatSoundObject teeter;
	public TatSoundObject critterSpashSmall;
	public TatSoundObject critterSpashBig;
	public TatSoundObject critterSwim;
	public TatSoundObject hop;
	public TatSoundObject footstep;

	[Header("Jumping Dudes")]
	public TatSoundObject jump;
	public TatSoundObject land;

	[Header("Enemy Dudes")]
	public TatSoundObject chompSmall;
	public TatSoundObject chompBig;
	public TatSoundObject chompHit;

	[Header("Killer Dudes")]
	public TatSoundObject killEnemy;
}
