using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cuts convex subareas along a split line. A cut subarea is replaced by a piece on each side;
/// left is the side where the cross product of the line direction and the point is not positive,
/// as in MeshClassifier and Cutter.
/// </summary>
public class AreaCutter
{
	public class AreaOutput
	{
		/// <summary>
		/// Subareas that were cut; their pieces are in created.
		/// </summary>
		public FastList<BaseArea.SubArea> split = new FastList<BaseArea.SubArea>(32);
		public FastList<BaseArea.SubArea> created = new FastList<BaseArea.SubArea>(32);
		public FastList<BaseArea.SubArea> left = new FastList<BaseArea.SubArea>(32);
		public FastList<BaseArea.SubArea> right = new FastList<BaseArea.SubArea>(32);

		public void Clear()
		{
			split.Clear();
			created.Clear();
			left.Clear();
			right.Clear();
		}
	}

	static FastValueList<Vector2> leftPoints = new FastValueList<Vector2>(16);
	static FastValueList<Vector2> rightPoints = new FastValueList<Vector2>(16);

	/// <summary>
	/// The line is taken as infinite. A subarea the line only touches goes whole to the side that
	/// holds it. Discarded sides get no piece.
	/// </summary>
	public static void Cut(List<BaseArea.SubArea> subAreas, Vector2 start, Vector2 end, bool discardLeft, bool discardRight, AreaOutput output)
	{
		for (int i = 0; i < subAreas.Count; i++)
		{
			BaseArea.SubArea subArea = subAreas[i];
			// Area points are relative to the area offset, so the offset is taken off the line ends.
			Vector2 localStart = subArea.xform.InverseTransformPoint(start) - subArea.offset;
			Vector2 localEnd = subArea.xform.InverseTransformPoint(end) - subArea.offset;
			SplitPoints(subArea.points, localStart, localEnd);

			if (leftPoints.Count < 3 || rightPoints.Count < 3)
			{
				if (leftPoints.Count < 3)
					output.right.Add(subArea);
				else
					output.left.Add(subArea);
				continue;
			}

			output.split.Add(subArea);
			if (!discardLeft)
				output.left.Add(CreatePiece(leftPoints, subArea, output));
			if (!discardRight)
				output.right.Add(CreatePiece(rightPoints, subArea, output));
		}
	}

	static BaseArea.SubArea CreatePiece(FastValueList<Vector2> points, BaseArea.SubArea source, AreaOutput output)
	{
		BaseArea.SubArea piece = AreaManager.CreateSubArea(points, source.parent);
		piece.offset = source.offset;
		output.created.Add(piece);
		return piece;
	}

	/// <summary>
	/// Walks the polygon once, keeping its winding: each point goes to its side (to both when on
	/// the line) and each edge that crosses the line adds the crossing point to both.
	/// </summary>
	static void SplitPoints(List<Vector2> points, Vector2 start, Vector2 end)
	{
		leftPoints.Clear();
		rightPoints.Clear();

		float dx = end.x - start.x;
		float dy = end.y - start.y;
		Vector2 a = points[points.Count - 1];
		float sideA = dx * (a.y - start.y) - dy * (a.x - start.x);

		for (int i = 0; i < points.Count; i++)
		{
			Vector2 b = points[i];
			float sideB = dx * (b.y - start.y) - dy * (b.x - start.x);

			if ((sideA > 0 && sideB < 0) || (sideA < 0 && sideB > 0))
			{
				Vector2 crossing = a + (b - a) * (sideA / (sideA - sideB));
				leftPoints.Add(crossing);
				rightPoints.Add(crossing);
			}
			if (sideB <= 0)
				leftPoints.Add(b);
			if (sideB >= 0)
				rightPoints.Add(b);

			a = b;
			sideA = sideB;
		}
	}
}
