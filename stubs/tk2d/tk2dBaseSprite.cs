// Stand-in for 2D Toolkit's sprites: they keep colour, alpha, scale and layout values; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public abstract class tk2dBaseSprite : MonoBehaviour, IRenderable, tk2dRuntime.ISpriteCollectionForceBuild {
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] float _alpha = 1f, _alpha2 = 1f;
	[SerializeField] int _sortingOrder;

	public Color color { get { return _color; } set { _color = value; } }
	// Colour alpha on its own.
	public float ColorAlpha { get { return _color.a; } set { _color.a = value; } }
	// Fade multipliers on top of the colour; the drawn alpha is color.a * Alpha * Alpha2.
	public float Alpha { get { return _alpha; } set { _alpha = value; } }
	public float Alpha2 { get { return _alpha2; } set { _alpha2 = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public float scaleX { get { return _scale.x; } set { _scale.x = value; } }
	public float scaleY { get { return _scale.y; } set { _scale.y = value; } }
	public int SortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

	public void ForceBuild() {}
}

public class tk2dSprite : tk2dBaseSprite {}

public class tk2dSlicedSprite : tk2dBaseSprite {
	public Vector2 dimensions = new Vector2(50f, 50f);
}

public class tk2dTiledSprite : tk2dBaseSprite {
	public Vector2 dimensions = new Vector2(50f, 50f);
}

namespace tk2dRuntime {
	public interface ISpriteCollectionForceBuild {
		void ForceBuild();
	}
}
