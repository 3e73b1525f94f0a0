// Stand-in for 2D Toolkit's tk2dTextMesh: keeps text, colour, alpha, scale and per-character offsets.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class tk2dTextMesh : MonoBehaviour, IRenderable, tk2dRuntime.ISpriteCollectionForceBuild {
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] float _alpha = 1f, _alpha2 = 1f;
	[SerializeField] int _sortingOrder;
	readonly Dictionary<int, Vector2> characterOffsets = new Dictionary<int, Vector2>();

	public string text { get { return _text; } set { _text = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public float ColorAlpha { get { return _color.a; } set { _color.a = value; } }
	// Fade multipliers on top of the colour; the drawn alpha is color.a * Alpha * Alpha2.
	public float Alpha { get { return _alpha; } set { _alpha = value; } }
	public float Alpha2 { get { return _alpha2; } set { _alpha2 = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public int SortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

	public void SetOffsetForCharacter(int index, Vector2 offset) { characterOffsets[index] = offset; }

	public void ForceBuild() {}
}
