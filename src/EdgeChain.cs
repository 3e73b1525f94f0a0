using UnityEngine;
using System.Collections.Generic;

/**
 * Used to represent a list of lines describing the edges of a shape.
 */
public class EdgeChain{

	public List<Vector2> points;
	public List<Segment> segments;
	public List<Corner> corners;

	public bool loops;

	Segment lastSegment;
	Corner lastCorner;

	/// <summary>
	/// Starts with one point and no segments; each Add makes one segment from the last point.
	/// </summary>
	public EdgeChain(Vector2 startNode){
		points = new List<Vector2>();
		segments = new List<Segment>();
		corners = new List<Corner>();
		points.Add(startNode);
	}

	public void Add(Vector2 point){
		Segment newSegment = new Segment(points[points.Count-1], point, this);

		// endIndex is startIndex + 1 for open chains; MakeLoop resets the last one to 0.
		newSegment.startIndex = segments.Count;
		newSegment.endIndex = newSegment.startIndex + 1;

		if(lastSegment!=null){
			// Link the two segments to each other
			lastSegment.nextSegment = newSegment;
			newSegment.prevSegment = lastSegment;
			
			// Calculate a corner and link it too
			Corner newCorner = MakeCorner(lastSegment, newSegment);
			lastSegment.nextCorner = newCorner;
			newSegment.prevCorner = newCorner;

			if(lastCorner != null){
				lastCorner.nextCorner = newCorner;
			}
			lastCorner = newCorner;
		}

		segments.Add(newSegment);
		points.Add(point);
		
		lastSegment = newSegment;
	}

	/**
	 * Takes two segments and turns into the angled corner that connects them
	 */
	Corner MakeCorner(Segment prevSegment, Segment nextSegment){

		// Uses lastSegment, which still holds the previous segment at the call from Add.
		Corner corner = new Corner(lastSegment.start, nextSegment.start, nextSegment.end);
		corner.prevSegment = prevSegment;
		corner.nextSegment = nextSegment;

		corners.Add(corner);
		return corner;
	}

	public void MakeLoop(){
		loops = true;

		// Adds a segment back to the first point; its corner with the previous segment is made by
		// Add.
		Add(points[0]);

		// Reset the last segment to point at the first segment instead of the bogus one created by the last add()
		segments[0].prevSegment = lastSegment;
		lastSegment.nextSegment = segments[0];

		// Reset the last segments index to point at the zero index instead of the bogus duplicate point at the end
		lastSegment.endIndex = 0;

		// Create the last corner
		Corner corner = MakeCorner(lastSegment, segments[0]);
		lastSegment.nextCorner = corner;
		lastCorner.nextCorner = corner;
		corner.nextCorner = corners[0];
		segments[0].prevCorner = corner;
	}

	/**
	 * Calculates the four corners for all the points in the EdgeChain
	 */
	public void Transform(EdgeBuilderSettings settings){
		// Calculate the intital corner points for each segment (line)
		foreach(Segment segment in segments){
			segment.Transform(settings);
		}

		foreach(Corner corner in corners){
			corner.Transform(settings);
		}
	}

	/**
	 * Represents a corner connecting two line segments
	 */
	public class Corner{
		public Vector2 pointA;
		public Vector2 pointB;
		public Vector2 pointC;

		public Vector2 tangentAB;
		public Vector2 tangentBC;

		public Vector2 aT;
		public Vector2 bT;
		public Vector2 vP;
		public Vector2 nvP;

		public bool flipped;

		public Corner nextCorner;

		public Vector2 TL;
		public Vector2 BL;
		
		public Vector2 TR;
		public Vector2 BR;

		public EdgeBuilder.CornerType Type;

		public Segment prevSegment;
		public Segment nextSegment;

		public Corner(Vector2 pointA, Vector2 pointB, Vector2 pointC) {
			this.pointA = pointA;
			this.pointB = pointB;
			this.pointC = pointC;
		}

		public void Transform(EdgeBuilderSettings settings){

			// Figure out where the boundary lines intersect for each side
			Vector2 intersectionTop = Vector2.zero;
			Vector2 intersectionBottom = Vector2.zero;
			
			// Parallel edges do not intersect; the shared end points are used instead.
			if(!Util.DoLinesIntersect(prevSegment.pointTL,prevSegment.pointTR, nextSegment.pointTL, nextSegment.pointTR, ref intersectionTop)){
				intersectionTop = (prevSegment.pointTR + nextSegment.pointTL) * 0.5f;
			}
			if(!Util.DoLinesIntersect(prevSegment.pointBL,prevSegment.pointBR, nextSegment.pointBL, nextSegment.pointBR, ref intersectionBottom)){
				intersectionBottom = (prevSegment.pointBR + nextSegment.pointBL) * 0.5f;
			}

			// Corner point is the middle of where the top and bottom edges meet.
			pointB = (intersectionTop + intersectionBottom) * 0.5f;

			// Find the midpoint on the other side to avoid crosssing any lines
			
			pointA = (prevSegment.pointTL + prevSegment.pointBL) * 0.5f;
			pointC = (nextSegment.pointTR + nextSegment.pointBR) * 0.5f;


			tangentAB = Util.GetTangent(pointA, pointB) * (settings.lineSize);
			tangentBC = Util.GetTangent(pointB, pointC) * (settings.lineSize);

			// True when the next segment turns toward the tangent side, marking the inside of the
			// bend.
			flipped = (Vector2.Dot(tangentAB, (pointC - pointB)) > 0);
			
			// Flip the corner
			Type = flipped ? settings.InnerCornerType : settings.cornerType;
			// For non-miter inner corners the tangents point the other way so the bevel or fan
			// sits on the outer side.
			if(flipped && Type != EdgeBuilder.CornerType.Miter){
				tangentAB *= -1;
				tangentBC *= -1;
			}

			
			aT = pointB + tangentAB;
			bT = pointB + tangentBC;
			if(!Util.DoLinesIntersect(pointA + tangentAB, pointB + tangentAB, pointC + tangentBC, pointB + tangentBC, ref vP)){
				Debug.LogError("Could not intersect to find vP");
				vP = (aT + bT) * 0.5f;
			}
			// Mirror of vP through the corner point, giving the opposite side's meeting point.
			nvP = pointB - (vP - pointB);
			
			if(Type == EdgeBuilder.CornerType.Bevel||Type == EdgeBuilder.CornerType.Rounded){
				if(flipped){
					TL = nvP;
					BL = aT;
					
					TR = nvP;
					BR = bT;
				}else{
					TL = aT;
					BL = nvP;
					
					TR = bT;
					BR = nvP;
				}
			}else{
				TL = vP;
				BL = nvP;
				
				TR = vP;
				BR = nvP;
			}
		}
	}

	/**
	 * Represents a single line segment. A series of these comprise the EdgeChain
	 */
	public class Segment{

		public EdgeChain chain;
		
		public Vector2 start;
		public Vector2 end;
		public Vector2 tangent;

		public Vector2 pointTL;
		public Vector2 pointTR;
		public Vector2 pointBR;
		public Vector2 pointBL;
		
		public Segment prevSegment;
		public Corner prevCorner;

		public Segment nextSegment;
		public Corner nextCorner;

		public int startIndex;
		public int endIndex;
		
		public Segment(Vector2 start, Vector2 end, EdgeChain chain) {
			this.start = start;
			this.end = end;
			this.chain = chain;

			// Left-hand unit normal of the direction, e.g. start (0,0), end (1,0) gives (0,1);
			// zero length gives zero.
			tangent = new Vector2(-(end.y-start.y), end.x-start.x).normalized;
		}

		/**
		 * Calculates the four corner points for this segment
		 */
		public void Transform(EdgeBuilderSettings settings){
			
			// With lineSize 1 and offset 0, top is +1 and bottom is -1 along the normal.
			float offsetTop = settings.lineSize + (settings.lineSize * settings.offset);
			float offsetBottom = -settings.lineSize + (settings.lineSize * settings.offset);
			
			pointTL = new Vector2(start.x + tangent.x * (offsetTop), start.y + tangent.y * (offsetTop));
			pointTR = new Vector2(end.x + tangent.x * (offsetTop), end.y + tangent.y * (offsetTop));
			pointBR = new Vector2(end.x + tangent.x * (offsetBottom), end.y + tangent.y * (offsetBottom));
			pointBL = new Vector2(start.x + tangent.x * (offsetBottom), start.y + tangent.y * (offsetBottom));
		}
	}
}
