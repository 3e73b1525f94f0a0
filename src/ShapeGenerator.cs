using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LibTessDotNet;

// Class that takes normalized polygons and just deals with building a Unity Mesh from them
public class ShapeGenerator {

	[Serializable]
	public class ShapeSettings {
		public ColorMode colorMode = ColorMode.TwoToneVertical;
		public Color32 defaultColor = Color.white;       // Vertex color for unspecified polygons
		public Color32 alternateColor = Color.white;     // Vertex color for alternate polygons
		public Vector2 uvMapSize = new Vector2(1f, 1f);  // Size of UV map at which 0, 0 to 1, 1 maps. Y axis is unaffected by aspect ratio.
		public float inset; // Amount to inset the shape
		public Func<Vector2, Vector2> UVFunction; // Function to calculate uv. Overrides uvMapSize
		public Func<Vector2, Color32> ColorFunction; // Function to calculate color. Overrides other color properties
	}

	public enum ColorMode {
		Solid, // all vertices use defaultColor
		TwoToneVertical, // colors vary between defaultColor and alternateColor bottom to top
		TwoToneHorizontal, // colors vary between defaultColor and alternateColor left to right
	}

	public static Mesh BuildMesh(Vector2[] points, ShapeSettings settings) {

		// The bounds have to be stored before any vertex color is worked out, because the two-tone
		// modes read them; an empty points array throws here.
		GenerateMeshBounds(points);
		Vector2[] tess = Tesselate(points);

		Mesh msh = new Mesh();
		Vector3[] vertices = new Vector3[tess.Length];
		// Each tessellated triangle keeps its own three vertices, so triangle indices just count
		// up and no vertex is shared; three vertices per triangle.
		int[] triangles = new int[tess.Length];
		Vector2[] uv = new Vector2[tess.Length];
		Color32[] colors = new Color32[tess.Length];

		for (int i = 0; i < tess.Length; i++) {
			triangles[i] = i;
			vertices[i] = tess[i];

			uv[i] = GetUVForVertex(tess[i], settings);
			colors[i] = GetColorForVertex(tess[i], settings);
		}

		msh.vertices = vertices;
		msh.triangles = triangles;
		msh.uv = uv;
		msh.colors32 = colors;

        return msh;
	} // BuildMesh
	
	// Bounds of the current polygon, used to calculate the two-tone vertex colors
	static Bounds meshBounds = new Bounds();
	static void GenerateMeshBounds(Vector2[] points) {
		// The bounds start as a zero-size box on the first point, so shapes far from the origin
		// don't stretch back to include it.
		meshBounds.center = points[0];
		meshBounds.extents = Vector3.zero;
		for (int i = 0; i < points.Length; i++) {
			meshBounds.Encapsulate(points[i]);
		}
	}
	
	
	// Calculate the UV coordinates of the vertex from the position and settings
	public static Vector2 GetUVForVertex(Vector2 position, ShapeSettings settings) {
		// Calculate the UV using the function
		if (settings.UVFunction != null) {
			return settings.UVFunction(position);
		}
		return new Vector2(position.x * settings.uvMapSize.x, position.y * settings.uvMapSize.y);
	} // GetUVForVertex
	
	// Calculate the vertex color from the position and settings
	public static Color32 GetColorForVertex(Vector2 position, ShapeSettings settings) {
		if (settings.ColorFunction != null) {
			return settings.ColorFunction(position);
		}
		
		if (settings.colorMode == ColorMode.TwoToneVertical) {
			// The shape's height comes from the static bounds set by BuildMesh, so color calls
			// made outside BuildMesh use the last polygon built; a shape with zero height divides
			// by zero here.
			float l = (position.y - meshBounds.min.y) / meshBounds.size.y;
			// The fraction is flipped so alternateColor sits at the bottom and defaultColor at the
			// top; a vertex halfway up gets an even mix.
			return Color32.Lerp(settings.defaultColor, settings.alternateColor, 1f - l);
		} else if (settings.colorMode == ColorMode.TwoToneHorizontal) {
			float l = (position.x - meshBounds.min.x) / meshBounds.size.x;
			return Color32.Lerp(settings.defaultColor, settings.alternateColor, l);
		}
		return settings.defaultColor;
	} // GetColorForVertex

	// Create an edge collider along the vertex line	
	public static void BuildMeshPhysics(GameObject obj, Vector2[] points, bool loops = true)
    {
        // An existing collider is reused, so rebuilding the shape replaces its points and never
        // adds a second collider.
        EdgeCollider2D edge = obj.GetComponent<EdgeCollider2D>();
        if (edge == null)
        {
            edge = obj.AddComponent<EdgeCollider2D>();
        }		

        if (loops) {
            List<Vector2> list = new List<Vector2>(points);
            // Repeating the first point closes the loop so the collider also covers the
            // last-to-first edge.
            list.Add(list[0]);

            points = list.ToArray();
        }
        
        edge.points = points;
	} // BuildMeshPhysics

	public static Mesh CreateEdgeAntialiasing(List<Vector2> points, float antialiasAmount, ShapeSettings settings, Color32[] meshColors = null) {
		var edgeSettings = new EdgeBuilderSettings();
		edgeSettings.lineSize = antialiasAmount; // size of antialiasing in units
		edgeSettings.offset = 1f; // mesh is "backed off" from line by half of this amount. Set to zero for the mesh edge to begin at the beginning of the antialising size.
		edgeSettings.cornerType = EdgeBuilder.CornerType.Rounded;
		edgeSettings.innerCornerType = EdgeBuilder.CornerType.Miter;
		edgeSettings.hasInnerCorners = true;
		edgeSettings.newRenderer = true;

		edgeSettings.defaultColor = settings.defaultColor;
		edgeSettings.ColorFunction = (bool top, bool left, Vector2 tangent, Vector2 position) => { // create a vertex color from the position
			Color32 col = GetColorForVertex(position, settings);
			// The outer row of the strip gets zero alpha so the border fades out, while the inner
			// row keeps the fill color.
			if (top) col.a = 0;
			return col;
		};

		// UVFunction is skipped here; this uses uvMapSize alone, so a custom UV function can make
		// the strip's mapping differ from the fill's.
		edgeSettings.UVFunction = (Vector2 pos) => { // create a UV coordinate from the position
			return new Vector2(pos.x * settings.uvMapSize.x, pos.y * settings.uvMapSize.y);
		};

		EdgeChain chain = EdgeBuilder.GenerateEdgeChain(points, true);
		MeshBuilder builder = EdgeBuilder.GenerateMesh(chain, edgeSettings, null);
		builder.UpdateMesh();
		return builder.mesh;
	}


	// Tesselate a list of Vector2 into a list of Vector2 triangles
	public static Vector2[] Tesselate(Vector2[] poly) {
		Tess tess = new Tess();
		ContourVertex[] contour = new ContourVertex[poly.Length];
		for (int i = 0; i < poly.Length; i++) {
			contour[i].Position = new Vec3 { X = poly[i].x, Y = poly[i].y, Z = 0 };
		}
		tess.AddContour(contour, ContourOrientation.Original);
		// Positive winding with three-vertex polygons makes the tessellator output plain triangles
		// only, counting areas wound the positive way.
		tess.Tessellate(WindingRule.Positive, ElementType.Polygons, 3);

		// Three output points per triangle, so five triangles give fifteen points.
		Vector2[] result = new Vector2[tess.ElementCount * 3];
		for (int i = 0, count = tess.ElementCount; i < count; i++) {
			Vec3 a = tess.Vertices[tess.Elements[i * 3]].Position;
			Vec3 b = tess.Vertices[tess.Elements[i * 3 + 1]].Position;
			Vec3 c = tess.Vertices[tess.Elements[i * 3 + 2]].Position;

			result[i * 3] = VTX(a);
			result[i * 3 + 1] = VTX(b);
			result[i * 3 + 2] = VTX(c);
		}
		return result;
	}

	public static Vector2 VTX(Vec3 vec) { return new Vector2(vec.X, vec.Y); }
} // Class	
