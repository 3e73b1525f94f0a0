/*
 * Builds a flat quad mesh over the masked part of a rectangle, shaded from bottomColor at its
 * lower edge to topColor at its upper edge, with alpha multiplied into both. An edge quad to the
 * left of the masked area and transparent fade strips above and below are added when their extents
 * are positive. Setters only raise a dirty flag and LateUpdate rebuilds once, so several changes
 * in a frame cost one rebuild. Awake builds first, then hands the mesh to any PostEffect and
 * records the values Reset restores.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TornEdgeGeometry : MonoBehaviour {
	public Vector2 dimensions = new Vector2(1f, 1f);
	public Vector2 maskStart = new Vector2(0f, 0f);
	public Vector2 maskEnd = new Vector2(1f, 1f);
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
	public Color topColor = Color.white;
	public Color bottomColor = Color.white;
	MeshBuilder meshBuilder;
	public Vector2 uvStartOffset = Vector2.zero;
	public Vector2 uvOffsetAnimSpeed = Vector2.zero;
	public float alpha = 1f;

	public Vector2 texSize;
	public UVRect uvRect;
	public float edgeExtend = 0f;
	public UVRect edgeUVRect;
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
	
	public float Alpha {
		get { return alpha;}
		set {
			alpha = value;
			_dirty = true;
		}
	}
	
	public Vector2 Dimensions {
		get { return dimensions;}
		set {
			dimensions = value;
			_dirty = true;
		}
	}
	
	void Awake () {
		Regenerate();
		
		PostEffect fx = GetComponent<PostEffect>();
		if (fx != null) {
			fx.mesh = meshBuilder.mesh;
		}
		origLocalPos = transform.localPosition;
		origDimensions = dimensions;
	}
	
	public void Reset() {
		transform.localPosition = origLocalPos;
		dimensions = origDimensions;
		_dirty = true;
	}
	
	public void Regenerate() {
		_dirty = false;
		// A zero texSize.y gives a division by zero in the V coordinates below.
		
		if (meshBuilder == null) {
			meshBuilder = new MeshBuilder();
		}
		meshBuilder.Reset();
		
		bool hasEdge = edgeExtend > 0f;
		bool hasAlphaTop = alphaTopExtend > 0f;
		bool hasAlphaBottom = alphaBottomExtend > 0f;
		
		// Capacities match the parts built below: with an edge and both fades, 2+2+2+2 gives 8
		// triangles and 4+4+2+2 gives 12 vertices.
		int totalTriangles = 2;
		int totalVertices = 4;
		if (hasEdge) {
			totalTriangles += 2;
			totalVertices += 4;
		}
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
		
		// The anchor offset is subtracted from every vertex. If the normalized anchor were (0.5,
		// 0.5), dimensions (4, 2) would give (2, 1), centring an unmasked quad on the origin from
		// (-2, -1) to (2, 1).
		Vector3 normalAnchor = Extensions.GetNormalizedAnchor(anchor);
		normalAnchor.x *= dimensions.x;
		normalAnchor.y *= dimensions.y;
		
		Color bottomC = bottomColor;
		Color topC = topColor;
		bottomC.a *= alpha;
		topC.a *= alpha;
		
		// Mask values are fractions of dimensions: with dimensions (4, 2), maskStart (0.25, 0) and
		// maskEnd (1, 1), the quad spans x 1 to 4 and y 0 to 2.
		Vector2 startPos = new Vector2(maskStart.x * dimensions.x, maskStart.y * dimensions.y);
		Vector2 endPos = new Vector2(dimensions.x * maskEnd.x, dimensions.y * maskEnd.y);
		
		// V follows the vertical mask position inside uvRect, while U comes unchanged from the
		// corners of uvRect. Example: y positions 0 and 2 with texSize.y 4, uvRect.height 0.5 and
		// uvRect.y 0.1 give V 0.1 and 0.35.
		float startNormV = startPos.y/texSize.y * uvRect.height + uvRect.y;
		float endNormV = endPos.y/texSize.y * uvRect.height + uvRect.y;
		
		// Vertices 0 and 1 are the lower corners with bottomC, and 2 and 3 the upper ones with
		// topC. The fade strips below refer to these four by the fixed indices 0 to 3, so the main
		// quad has to be added first.
		meshBuilder.AddTriangleOffset(0,2,1);
		meshBuilder.AddTriangleOffset(2,3,1);
		meshBuilder.AddVertex(new Vector3(startPos.x, startPos.y, 0f) - normalAnchor, uvRect.topLeft.SetY(startNormV), bottomC, hasUV2);
		meshBuilder.AddVertex(new Vector3(endPos.x, startPos.y, 0f) - normalAnchor, uvRect.topRight.SetY(startNormV), bottomC, hasUV2);
		meshBuilder.AddVertex(new Vector3(startPos.x, endPos.y, 0f) - normalAnchor, uvRect.bottomLeft.SetY(endNormV), topC, hasUV2);
		meshBuilder.AddVertex(new Vector3(endPos.x, endPos.y, 0f) - normalAnchor, uvRect.bottomRight.SetY(endNormV), topC, hasUV2);
		
		if (hasEdge) {
			// The edge quad ends where the masked area starts: edgeEndPos.x is dimensions.x *
			// maskEnd.x minus dimensions.x * (maskEnd.x - maskStart.x), which equals startPos.x.
			// It is edgeExtend wide, uses edgeUVRect and covers the same heights.
			Vector2 edgeStartPos = startPos;
			edgeStartPos.x -= edgeExtend;
			Vector2 edgeEndPos = endPos;
			edgeEndPos.x -= dimensions.x * (maskEnd.x - maskStart.x);

			meshBuilder.AddTriangleOffset(0,2,1);
			meshBuilder.AddTriangleOffset(2,3,1);
			meshBuilder.AddVertex(new Vector3(edgeStartPos.x, edgeStartPos.y, 0f) - normalAnchor, edgeUVRect.topLeft.SetY(startNormV), bottomC, hasUV2);
			meshBuilder.AddVertex(new Vector3(edgeEndPos.x, edgeStartPos.y, 0f) - normalAnchor, edgeUVRect.topRight.SetY(startNormV), bottomC, hasUV2);
			meshBuilder.AddVertex(new Vector3(edgeStartPos.x, edgeEndPos.y, 0f) - normalAnchor, edgeUVRect.bottomLeft.SetY(endNormV), topC, hasUV2);
			meshBuilder.AddVertex(new Vector3(edgeEndPos.x, edgeEndPos.y, 0f) - normalAnchor, edgeUVRect.bottomRight.SetY(endNormV), topC, hasUV2);
		}
		
		if (hasAlphaTop) {
			Vector2 extendedEnd = endPos;
			extendedEnd.y += alphaTopExtend;
			float extendedEndNormV = extendedEnd.y/texSize.y * uvRect.height + uvRect.y;
			Color32 clearColor = topC;
			clearColor.a = 0;
			// CurrentVertex is read before the strip's two vertices are added, so these triangles
			// join top corners 2 and 3 to those new vertices, whose zero alpha fades the colour
			// out over alphaTopExtend.
			meshBuilder.AddTriangle(3, meshBuilder.CurrentVertex, meshBuilder.CurrentVertex + 1);
			meshBuilder.AddTriangle(2, meshBuilder.CurrentVertex, 3);
			meshBuilder.AddVertex(new Vector3(startPos.x, extendedEnd.y, 0f) - normalAnchor, uvRect.bottomLeft.SetY(extendedEndNormV),clearColor, hasUV2);
			meshBuilder.AddVertex(new Vector3(endPos.x, extendedEnd.y, 0f) - normalAnchor, uvRect.bottomRight.SetY(extendedEndNormV),clearColor, hasUV2);
		}
		
		if (hasAlphaBottom) {
			Vector2 extendedStart = startPos;
			extendedStart.y -= alphaBottomExtend;
			float extendedStartNormV = extendedStart.y/texSize.y * uvRect.height + uvRect.y;
			Color32 clearColor = bottomC;
			clearColor.a = 0;
			// Mirrors the top strip, hung from bottom corners 0 and 1 and reaching down by
			// alphaBottomExtend.
			meshBuilder.AddTriangle(1, meshBuilder.CurrentVertex, meshBuilder.CurrentVertex + 1);
			meshBuilder.AddTriangle(0, meshBuilder.CurrentVertex, 1);
			meshBuilder.AddVertex(new Vector3(startPos.x, extendedStart.y, 0f) - normalAnchor, uvRect.topLeft.SetY(extendedStartNormV),clearColor, hasUV2);
			meshBuilder.AddVertex(new Vector3(endPos.x, extendedStart.y, 0f) - normalAnchor, uvRect.topRight.SetY(extendedStartNormV),clearColor, hasUV2);
		}
		
		meshBuilder.UpdateMesh();
		
		MeshFilter filter =	GetComponent<MeshFilter>();
		if (filter != null) {
			filter.sharedMesh = meshBuilder.mesh;
		}
		// Only a true hasUV2 is passed on to a SplittableMesh; a false value leaves that flag as
		// it is.
		if (hasUV2) {
			SplittableMesh splittable = GetComponent<SplittableMesh>();
			if (splittable != null) {
				splittable.hasUV2 = hasUV2;
			}
		}
	}
	
	void LateUpdate() {
		if (_dirty) {
			Regenerate();
			_dirty = false;
		}
	}
	
	void Update () {
	}
}
