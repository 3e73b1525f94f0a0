using UnityEngine;
using System.Collections.Generic;

/**
 * Functions for turning edge information (via EdgeGraphs) into display geometry and points for a PolygonCollider2D
 */
public class EdgeBuilder{

	/// <summary>
	/// Miter extends both edges to meet; Bevel adds one triangle; Rounded adds a fan of triangles.
	/// </summary>
	public enum CornerType{
		Miter,
		Rounded,
		Bevel
	}

	/// <summary>
	/// Shared state for one GenerateMesh call; set at the start and cleared at the end, so calls
	/// must not overlap.
	/// </summary>
	static MeshBuilder meshBuilder;
	static EdgeBuilderSettings settings;

	/**
	 * Generates a mesh for the given EdgeChain.
	 * @param chain The EdgeChain from which to build the mesh
	 * @param settings The settings to use during building
	 * @param meshBuilder (optional) if you have an existing MeshBuilder that you want to build to, pass it in via this parameter. For example, if you are triangulating another mesh and then building edges from it, or building multiple edge chains into the same mesh, you would want to provide the MeshBuilder that resulted from the triangulation, allowing you to directly add edges to that mesh.
	 * @returns The MeshBuilder used during building
	 */
	public static MeshBuilder GenerateMesh(EdgeChain chain, EdgeBuilderSettings settings, MeshBuilder meshBuilder = null){

		// A builder passed in keeps its existing geometry and the new edges are appended to it.
		if(meshBuilder == null){
			meshBuilder = new MeshBuilder();
		}

		EdgeBuilder.meshBuilder = meshBuilder;
		EdgeBuilder.settings = settings;

		// Calculate quad positions etc
		chain.Transform(settings);

		if(settings.newRenderer){
			NewRendererBuild(chain);
		}else{

		// Build end caps
		if(!chain.loops && settings.hasEndCaps){
			// The start cap is added before the segments, so its vertices come first in the mesh.
			BuildEndCap(chain.segments[0], false);
		}

		// Build corners
		for (int i = 0; i < chain.segments.Count; i++) {
			BuildSegmentCorner(chain.segments[i]);
		}

		// Build segment rects
		for (int i = 0; i < chain.segments.Count; i++) {
			BuildSegment(chain.segments[i]);
		}

		// Build end caps
		if(!chain.loops && settings.hasEndCaps){
			BuildEndCap(chain.segments[chain.segments.Count-1], true);
		}
		}

		// The mesh is updated only once, after all geometry is added.
		meshBuilder.UpdateMesh();

		EdgeBuilder.meshBuilder = null;
		EdgeBuilder.settings = null;

		return meshBuilder;
	}

	/**
	 * Calculates the positions of the corner points based on an interescting line test
	 */
	static void BuildSegmentCorner(EdgeChain.Segment segment){
		// The last segment of an open chain has no corner to join.
		if(segment.nextSegment == null){
			return;
		}

		// BL
		Vector2 intersectionBL = new Vector2();
		if(!Util.DoLinesIntersect(
			segment.pointBL,segment.pointBR,
			segment.nextSegment.pointBL,segment.nextSegment.pointBR,
			ref intersectionBL)){
			// Parallel edges leave both segments unchanged.
			return;
		}

		// TL
		Vector2 intersectionTL = new Vector2();
		if(!Util.DoLinesIntersect(
			segment.pointTL,segment.pointTR,
			segment.nextSegment.pointTL,segment.nextSegment.pointTR,
			ref intersectionTL)){
			return;
		}

		// Both neighbours get the same intersection points, so their quads meet without a gap or
		// overlap.
		segment.pointTR = intersectionTL;
		segment.pointBR = intersectionBL;

		segment.nextSegment.pointTL = intersectionTL;
		segment.nextSegment.pointBL = intersectionBL;
	}

	/// <summary>
	/// UVs span 0.25 to 0.75 across, leaving the outer quarters for end caps.
	/// </summary>
	static void BuildSegment(EdgeChain.Segment segment){
		// uv points
		Vector2 uvTL = new Vector2(0.25f, 1f);
		Vector2 uvTR = new Vector2(0.75f, 1f);
		Vector2 uvBR = new Vector2(0.75f, 0f);
		Vector2 uvBL = new Vector2(0.25f, 0f);

		Vector2 tangentStart = Util.GetTangent(segment.start, segment.end);
		Vector2 tangentEnd = Util.GetTangent(segment.start, segment.end);

		// Offsets are relative to the next vertex index, so triangles are added before their four
		// vertices.
		meshBuilder.AddTriangleOffset(0,1,2);
		meshBuilder.AddTriangleOffset(0,2,3);

		meshBuilder.AddVertex(segment.pointTL, GetUVForPoint(uvTL, segment.pointTL), GetColorForPoint(true,true,tangentStart,segment.start));
		meshBuilder.AddVertex(segment.pointTR, GetUVForPoint(uvTR, segment.pointTR), GetColorForPoint(true,false,tangentEnd,segment.end));
		meshBuilder.AddVertex(segment.pointBR, GetUVForPoint(uvBR, segment.pointBR), GetColorForPoint(false,false,tangentEnd,segment.end));
		meshBuilder.AddVertex(segment.pointBL, GetUVForPoint(uvBL, segment.pointBL), GetColorForPoint(false,true,tangentStart,segment.start));
	}

	static Vector2 GetUVForPoint(Vector2 originalUV, Vector2 point){
		if(settings.UVFunction != null){
			return settings.UVFunction(point);
		}else{
			return originalUV;
		}
	}

	static Color32 GetColorForPoint(bool top, bool left, Vector2 tangent, Vector2 position){
		if(settings.ColorFunction != null){
			return settings.ColorFunction(top,left, tangent, position);
		}else{
			return settings.defaultColor;
		}
	}

	/**
	 * Builds the end cap points, if necessary
	 */
	static AnchorInfo BuildEndCap(EdgeChain.Segment segment, bool useRightSide = false){
		// The right side caps the chain end, the left side caps the start.
		Vector2 pointL = useRightSide ? segment.pointTR : segment.pointTL;
		Vector2 pointR = useRightSide ? segment.pointBR : segment.pointBL;

		Vector2 opposingPointL = useRightSide ? segment.pointTL : segment.pointTR;
		Vector2 opposingPointR = useRightSide ? segment.pointBL : segment.pointBR;

		// Cap length is half the line's width times endCapSize, e.g. width 2 and endCapSize 1
		// gives 1.
		float capSize = (pointL - pointR).magnitude * 0.5f * settings.endCapSize;

		// Extends away from the far end of the same edge, so the cap points outward from the
		// segment.
		Vector2 newPointTL = pointL + (pointL - opposingPointL).normalized * capSize;
		Vector2 newPointBL = pointR + (pointR - opposingPointR).normalized * capSize;

		// uv points
		Vector2 newUVTL = new Vector2(0, 1f);
		Vector2 newUVBL = new Vector2(0, 0f);
		
		Vector2 uvTL = new Vector2(0.25f, 1f);
		Vector2 uvBL = new Vector2(0.25f, 0f);

		meshBuilder.AddTriangleOffset(0, useRightSide ? 2 : 1, useRightSide ? 1 : 2);
		meshBuilder.AddTriangleOffset(0, useRightSide ? 3 : 2, useRightSide ? 2 : 3);

		meshBuilder.AddVertex(newPointTL, newUVTL, GetColorForPoint(true,true,segment.tangent, segment.start));
		meshBuilder.AddVertex(pointL, uvTL, GetColorForPoint(true,false,segment.tangent, segment.start));
		meshBuilder.AddVertex(pointR, uvBL, GetColorForPoint(false,false,segment.tangent, segment.start));
		meshBuilder.AddVertex(newPointBL, newUVBL, GetColorForPoint(true,true,segment.tangent, segment.start));
		
		return new AnchorInfo(pointL, pointR, pointL, pointR);
	}


	/**
	 * Turns a list of Vector2 points into an EdgeChain
	 * @param nodes A list of node points
	 * @param loops (optional) Pass true to make this EdgeChain a closed loop
	 * @returns The resulting EdgeChain
	 */
	public static EdgeChain GenerateEdgeChain(List<Vector2> nodes, bool loops = false){
		// Needs at least one node; a single node gives a chain with no segments.
		EdgeChain chain = new EdgeChain(nodes[0]);
		for (int i = 1; i < nodes.Count; i++) {
			chain.Add(nodes[i]);
		}

		// Add the first node again at the end to close the loop
		if(loops){
			chain.MakeLoop();
		}

		return chain;
	}

	/// <summary>
	/// Each corner is built right after the quad before it, since corners index back into those
	/// last vertices.
	/// </summary>
	static void NewRendererBuild(EdgeChain chain) {
		foreach (EdgeChain.Segment segment in chain.segments) {
			NewRenderSegment(segment);

			if(segment.nextCorner != null){
				NewRenderCorner(segment.nextCorner);
			}
		}

	}

	static void NewRenderSegment(EdgeChain.Segment segment){
		// Default points for an unspecified corner
		Vector2 pointTL = segment.pointTL;
		Vector2 pointBL = segment.pointBL;
		Vector2 pointTR = segment.pointTR;
		Vector2 pointBR = segment.pointBR;

		// With a neighbouring corner, the quad ends take the corner's points rather than its own
		// offset points.
		if(segment.prevCorner != null){
			pointTL = segment.prevCorner.TR;
			pointBL = segment.prevCorner.BR;
		}

		if(segment.nextCorner != null){
			pointTR = segment.nextCorner.TL;
			pointBR = segment.nextCorner.BL;
		}

		// uv points
		Vector2 uvTL = new Vector2(0.25f, 1f);
		Vector2 uvTR = new Vector2(0.75f, 1f);
		Vector2 uvBR = new Vector2(0.75f, 0f);
		Vector2 uvBL = new Vector2(0.25f, 0f);

		Vector2 tangentStart = Util.GetTangent(segment.start, segment.end);
		Vector2 tangentEnd = Util.GetTangent(segment.start, segment.end);

		// Vertex order here is TL, BL, TR, BR, so the last two vertices are TR and BR of this
		// quad.
		meshBuilder.AddTriangleOffset(0,2,1);
		meshBuilder.AddTriangleOffset(2,3,1);

		meshBuilder.AddVertex(pointTL, GetUVForPoint(uvTL, pointTL), GetColorForPoint(true,true,tangentStart,segment.start));
		meshBuilder.AddVertex(pointBL, GetUVForPoint(uvBL, pointBL), GetColorForPoint(false,true,tangentStart,segment.start));
		meshBuilder.AddVertex(pointTR, GetUVForPoint(uvTR, pointTR), GetColorForPoint(true,false,tangentEnd,segment.end));
		meshBuilder.AddVertex(pointBR, GetUVForPoint(uvBR, pointBR), GetColorForPoint(false,false,tangentEnd,segment.end));
	}

	static void NewRenderCorner(EdgeChain.Corner corner){
		// Join together quads from two segments into one v shape, indexing backwards into the quad
		if(corner.Type == CornerType.Miter){
			// We don't need do add any new vertices, just need to align
			// the quads surrounding this corner in Transform(), and join
			// them properly in NewRenderSegment

			// The point is that there is nothing to do here, interestingly enough!
		}else if(corner.Type == CornerType.Bevel){
			// Add a third quad, small triangle pointing directly towards the corner point
			meshBuilder.AddTriangleOffset(-2,-1,0);
			meshBuilder.AddVertex(corner.bT, GetUVForPoint(new Vector2(0.25f,corner.flipped?0f:1f), corner.bT), GetColorForPoint(true,false,Vector2.zero,corner.prevSegment.end));
		}else if(corner.Type == CornerType.Rounded){
			// Add 1+ triangles, breaking the circle into 1+ section based upon the settings.roundedCornerStepSize

			// Find the starting angle for the rounded corner segment
			float startAngle, angleOffset;
			// The sign carries the turn direction into the radius.
			float radius = corner.flipped ? -1 : 1;

			if(corner.flipped){
				startAngle = Mathf.Atan2(corner.aT.y - corner.pointB.y, corner.aT.x - corner.pointB.x);
				angleOffset = Vector2.Angle((corner.aT - corner.pointB),(corner.bT - corner.pointB)) * Mathf.Deg2Rad;
				radius *= -(corner.bT - corner.pointB).magnitude;
			}else{
				startAngle = Mathf.Atan2(corner.aT.y - corner.pointB.y, corner.aT.x - corner.pointB.x);
				angleOffset = Vector2.Angle((corner.bT - corner.pointB),(corner.aT - corner.pointB)) * Mathf.Deg2Rad;
				radius *= (corner.aT - corner.pointB).magnitude;
			}

			// How many steps to use in the curve
			float stepSize = settings.roundedCornerStepSize;

			float dir = corner.flipped ? 1 : -1;

			// How many steps should be used for the circle
			int numSteps = Mathf.Max(0, Mathf.FloorToInt(Mathf.Abs(angleOffset) / stepSize));

			// We need to shift the start angle to center the steps along 0 degrees
			float startAngleCorrection = (((Mathf.Abs(angleOffset)-numSteps*stepSize+stepSize)*0.5f) * dir);

			// Now that we have our starting angle for the 0th step in the circle,
			// we can go ahead and start adding in the steps
			int firstSharedPoint = meshBuilder.CurrentVertex;
			int sharedPointA = meshBuilder.CurrentVertex - (corner.flipped?2:1);
			int sharedPointB = meshBuilder.CurrentVertex - (corner.flipped?1:2);
			for (int i = 0; i < numSteps; i++) {
				float angle = startAngle + startAngleCorrection + stepSize * i * dir;

				Vector2 cornerPoint = corner.pointB + (new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius);
				meshBuilder.AddVertex(cornerPoint,
				                      GetUVForPoint(new Vector2(0.5f,corner.flipped?0f:1f), cornerPoint),
				                      GetColorForPoint(true,false,Vector2.zero,corner.prevSegment.end));

				// OK, this is ugly, but what it does is let the triangle coming in know to connect to the first point
				// in the middle of the rounded corner part rather than to the TopRight (TopLeft) or BottomRight (BottomLeft)
				// points of the prev quad.
				if(corner.flipped){
					meshBuilder.AddTriangle(sharedPointB, sharedPointA, firstSharedPoint+i);
				}else{
					meshBuilder.AddTriangle(sharedPointA, sharedPointB, firstSharedPoint+i);
				}
				// You'd have to look at this before too long again to figure out what's going on
				sharedPointB = firstSharedPoint+i;
			}
			// Add the final triangles for the rounded part
			if(corner.flipped){
				meshBuilder.AddTriangle(sharedPointB, sharedPointA, firstSharedPoint+numSteps+1);
			}else{
				meshBuilder.AddTriangle(sharedPointA, sharedPointB, firstSharedPoint+numSteps);
			}

			// These two vertices follow the fan and become the next quad's start points.
			meshBuilder.AddVertex(corner.TR, GetUVForPoint(new Vector2(0.5f,1f), corner.TR), GetColorForPoint(true,false,Vector2.zero,corner.nextSegment.start));
			meshBuilder.AddVertex(corner.BR, GetUVForPoint(new Vector2(0.5f,0f), corner.BR), GetColorForPoint(false,false,Vector2.zero,corner.nextSegment.start));
		}
	}
}

public struct AnchorInfo {
	public Vector2 TLVertexIndex;
	public Vector2 TRVertexIndex;
	public Vector2 BLVertexIndex;
	public Vector2 BRVertexIndex;
	
	/// <summary>
	/// Constructor parameters are in a different order from the fields: right points first, then
	/// left.
	/// </summary>
	public AnchorInfo(Vector2 topRight, Vector2 bottomRight, Vector2 topLeft, Vector2 bottomLeft){
		TLVertexIndex = topLeft;
		TRVertexIndex = topRight;
		BLVertexIndex = bottomLeft;
		BRVertexIndex = bottomRight;
	}
}
