/*
 * Builds the same kind of masked, two-colour quad with optional transparent fade strips, but
 * without an edge quad, and with texture coordinates derived from the mask and two offsets. U is
 * anchored to the right edge of uvRect, so narrowing the mask crops the texture from its left, and
 * a second UV set maps positions straight onto texSize. Awake caches the transform, renderer and
 * filter, builds the mesh, and gives the same MeshBuilder to a SplittableMesh. Setters flag the
 * mesh dirty, and LateUpdate rebuilds it at most once per frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TornEdgeGeometry2 : MonoBehaviour {
	public Vector2 dimensions = new Vector2(1f, 1f);
	public Vector2 maskStart = new Vector2(0f, 0f);
	public Vector2 maskEnd = new Vector2(1f, 1f);
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
	public Color topColor = Color.white;
	public Color bottomColor = Color.white;
	MeshBuilder meshBuilder;
	public SplittableMesh splittableMesh;
	public Vector2 uvStartOffset = Vector2.zero;
	/// <summary>
	/// Filled in Awake rather than serialized; baseSortOrder keeps the renderer's sorting order as
	/// it was in Awake.
	/// </summary>
	[System.NonSerialized] public Transform xform;
	[System.NonSerialized] public MeshRenderer meshRenderer;
	[System.NonSerialized] public MeshFilter meshFilter;
	[System.NonSerialized] public int baseSortOrder = 0;
	public Vector2 uv2StartOffset = Vector2.zero;
	public float alpha = 1f;

	public Vector2 texSize;
	public UVRect uvRect;
	public float alphaTopExtend = 0f;
	public float alphaBottomExtend = 0f;
	public bool hasUV2 = false;

	bool _dirty = false;
	Vector3 origLocalPos;
	Vector2 origDimensions;

	public float MaskStartX {
		get { return maskStart.x;}
		set {
			maskStart.x = value;
			_dirty = true;
		}
	}
	
	public float MaskStartY {
		get { return maskStart.y;}
		set {
			maskStart.y = value;
			_dirty = true;
		}
	}
	
	public float MaskEndX {
		get { return maskEnd.x;}
		set {
			maskEnd.x = value;
			_dirty = true;
		}
	}
	
	public float MaskEndY {
		get { return maskEnd.y;}
		set {
			maskEnd.y = value;
			_dirty = true;
		}
	}
	
	public Color TopColor {
		get { return topColor;}
		set {
			topColor = value;
			_dirty = true;
		}
	}
	
	public Color BottomColor {
		get { return bottomColor;}
		set {
			bottomColor = value;
			_dirty = true;
		}
	}
	
	/// <summary>
	/// Unlike the mask and colour setters, this setter and the ones after it mark the mesh dirty
	/// only when the value actually changes.
	/// </summary>
	public float Alpha {
		get { return alpha;}
		set {
			if (alpha != value) {
				alpha = value;
				_dirty = true;
			}
		}
	}
	
	public Vector2 Dimensions {
		get { return dimensions;}
		set {
			if (dimensions != value) {
				dimensions = value;
				_dirty = true;
			}
		}
	}
	
	public Vector2 UVOffset {
		get { return uvStartOffset;}
		set {
			if (uvStartOffset != value) {
				uvStartOffset = value;
				_dirty = true;
			}
		}
	}
	
	public Vector2 UV2Offset {
		get { return uv2StartOffset;}
		set {
			if (uv2StartOffset != value) {
				uv2StartOffset = value;
				_dirty = true;
			}
		}
	}
	
	void Awake () {
		xform = transform;
		meshRenderer = GetComponent<MeshRenderer>();
		meshFilter = GetComponent<MeshFilter>();
		// Reading sortingOrder here requires a MeshRenderer on the same object.
		baseSortOrder = meshRenderer.sortingOrder;

		// Runs after meshFilter is cached, because Regenerate assigns the new mesh through that
		// field.
		Regenerate();
		
		PostEffect fx = GetComponent<PostEffect>();
		if (fx != null) {
			fx.mesh = meshBuilder.mesh;
		}
		origLocalPos = transform.localPosition;
		origDimensions = dimensions;
		
		if (splittableMesh == null) {
			splittableMesh = GetComponent<SplittableMesh>();
		}
		if (splittableMesh != null) {
			// Regenerate reuses this builder through Reset instead of replacing it, so the
			// reference handed over here stays valid after later rebuilds.
			splittableMesh.meshBuilder = meshBuilder;
		}
	}
	
	public void Reset() {
		transform.localPosition = origLocalPos;
		dimensions = origDimensions;
		_dirty = true;
	}

	public void Regenerate() {
		_dirty = false;
		
		if (meshBuilder == null) {
			meshBuilder = new MeshBuilder();
		}
		meshBuilder.Reset();
		
		bool hasAlphaTop = alphaTopExtend > 0f;
		bool hasAlphaBottom = alphaBottomExtend > 0f;
		
		int totalTriangles = 2;
		int totalVertices = 4;
		if (hasAlphaTop) {
			totalTriangles += 2;
			totalVertices += 2;
		}
		if (hasAlphaBottom) {
			totalTriangles += 2;
			totalVertices += 2;
		}
		
		meshBuilder.EnsureTriangleCapacity(totalTriangles);
		meshBuilder.EnsureVertexCapacity(totalVertices);
		
		Vector3 normalAnchor = Extensions.GetNormalizedAnchor(anchor);
		normalAnchor.x *= dimensions.x;
		normalAnchor.y *= dimensions.y;
		
		Color bottomC = bottomColor;
		Color topC = topColor;
		bottomC.a *= alpha;
		topC.a *= alpha;
		
		Vector2 startPos = new Vector2(maskStart.x * dimensions.x, maskStart.y * dimensions.y);
		Vector2 endPos = new Vector2(dimensions.x * maskEnd.x, dimensions.y * maskEnd.y);
		
		// uvStartOffset.y shifts every V value, including those of the fade strips.
		float startNormV = startPos.y/texSize.y * uvRect.height + uvRect.y + uvStartOffset.y;
		float endNormV = endPos.y/texSize.y * uvRect.height + uvRect.y + uvStartOffset.y;
		// U is right-aligned in uvRect: the right edge maps to uvRect.x + uvRect.width, and the
		// left edge lies further left by the masked width as a fraction of texSize.x. Example:
		// uvRect.x 0, width 1, texSize.x 8 and a masked width of 2 give U from 0.75 to 1 before
		// uvStartOffset.x is added.
		float uvStartNormX = uvRect.x + uvRect.width - (endPos.x - startPos.x)/texSize.x * uvRect.width + uvStartOffset.x;
		float uvEndNormX = uvRect.x + uvRect.width + uvStartOffset.x;
		// The second UV set ignores uvRect: each position is divided by texSize and shifted by
		// uv2StartOffset, so with texSize (8, 4) a vertex at (2, 1) gets (0.25, 0.25) plus the
		// offset.
		float uv2StartNormX = startPos.x/texSize.x + uv2StartOffset.x;
		float uv2EndNormX = endPos.x/texSize.x + uv2StartOffset.x;
		float uv2StartNormY = startPos.y/texSize.y + uv2StartOffset.y;
		float uv2EndNormY = endPos.y/texSize.y + uv2StartOffset.y;
		
		// Vertices 0 and 1 are the lower corners and 2 and 3 the upper ones; the fade strips below
		// attach to these fixed indices, so this quad must be added first.
		meshBuilder.AddTriangleOffset(0,2,1);
		meshBuilder.AddTriangleOffset(2,3,1);
		meshBuilder.AddVertex(new Vector3(startPos.x, startPos.y, 0f) - normalAnchor,
			new Vector2(uvStartNormX, startNormV),
			bottomC,
			new Vector2(uv2StartNormX, uv2StartNormY));
		meshBuilder.AddVertex(new Vector3(endPos.x, startPos.y, 0f) - normalAnchor,
			new Vector2(uvEndNormX, startNormV),
			bottomC,
			new Vector2(uv2EndNormX, uv2StartNormY));
		meshBuilder.AddVertex(new Vector3(startPos.x, endPos.y, 0f) - normalAnchor,
			new Vector2(uvStartNormX, endNormV),
			topC, 
			new Vector2(uv2StartNormX, uv2EndNormY));
		meshBuilder.AddVertex(new Vector3(endPos.x, endPos.y, 0f) - normalAnchor,
			new Vector2(uvEndNormX, endNormV),
			topC, 
			new Vector2(uv2EndNormX, uv2EndNormY));
		
		if (hasAlphaTop) {
			Vector2 extendedEnd = endPos;
			extendedEnd.y += alphaTopExtend;
			float extendedEndNormV = extendedEnd.y/texSize.y * uvRect.height + uvRect.y + uvStartOffset.y;
			float uvEndNormV2 = extendedEnd.y/texSize.y + uv2StartOffset.y;
			Color32 clearColor = topC;
			clearColor.a = 0;
			// The strip's vertices repeat the quad's U values and extend V and UV2 to the new
			// height, so the texture continues across the fading area.
			meshBuilder.AddTriangle(3, meshBuilder.CurrentVertex, meshBuilder.CurrentVertex + 1);
			meshBuilder.AddTriangle(2, meshBuilder.CurrentVertex, 3);
			
			meshBuilder.AddVertex(new Vector3(startPos.x, extendedEnd.y, 0f) - normalAnchor,
				new Vector2(uvStartNormX, extendedEndNormV),
				clearColor,
				new Vector2(uv2StartNormX, uvEndNormV2)
				);
			meshBuilder.AddVertex(new Vector3(endPos.x, extendedEnd.y, 0f) - normalAnchor,
				new Vector2(uvEndNormX, extendedEndNormV),
				clearColor,
				new Vector2(uv2EndNormX, uvEndNormV2)
				);
		}
		
		if (hasAlphaBottom) {
			Vector2 extendedStart = startPos;
			extendedStart.y -= alphaBottomExtend;
			float extendedStartNormV = extendedStart.y/texSize.y * uvRect.height + uvRect.y + uvStartOffset.y;
			float uvStartNormV2 = extendedStart.y/texSize.y + uv2StartOffset.y;
			Color32 clearColor = bottomC;
			clearColor.a = 0;
			// Mirrors the top strip from bottom corners 0 and 1, reaching down by
			// alphaBottomExtend.
			meshBuilder.AddTriangle(1, meshBuilder.CurrentVertex, meshBuilder.CurrentVertex + 1);
			meshBuilder.AddTriangle(0, meshBuilder.CurrentVertex, 1);
			
			meshBuilder.AddVertex(new Vector3(startPos.x, extendedStart.y, 0f) - normalAnchor,
				new Vector2(uvStartNormX, extendedStartNormV),
				clearColor,
				new Vector2(uv2StartNormX, uvStartNormV2)
				);
			meshBuilder.AddVertex(new Vector3(endPos.x, extendedStart.y, 0f) - normalAnchor,
				new Vector2(uvEndNormX, extendedStartNormV),
				clearColor,
				new Vector2(uv2EndNormX, uvStartNormV2)
				);
		}

		meshBuilder.UpdateMesh();
		
		if (meshFilter != null) {
			meshFilter.sharedMesh = meshBuilder.mesh;
		}
		if (hasUV2) {
			if (splittableMesh != null) {
				splittableMesh.hasUV2 = hasUV2;
			}
		}
	}
	
	void LateUpdate() {
		if (_dirty) {
			Regenerate();
			_dirty = false;
		}
	}
}
