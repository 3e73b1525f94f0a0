/*
 * Builds a flat circle mesh in the XY plane from the inspector fields and assigns it to the
 * object's MeshFilter. Generate picks one of three layouts: a disc fanned around a centre vertex,
 * a disc built from mirrored upper and lower vertex pairs, or a ring when innerRadius is non-zero.
 * It can then add transparent fringe strips outside the rim and inside the hole. UV2 values are
 * collected in a separate list alongside the vertices. GetUVCoord and GetUV2 both project
 * positions onto texture rects through GetBoxProjectedUVCoord. A single MeshBuilder is kept and
 * reset between calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class CircleGeometryGenerator : MonoBehaviour {
	public int numPoints;
	public float startAngle = 0f;
	/// <summary>
	/// Used as the swept span rather than an end point: each step is endAngle / numPoints degrees
	/// from startAngle, so 360 with numPoints 8 gives 45-degree steps.
	/// </summary>
	public float endAngle = 360f;
	public UVRect textureRect;
	public float radius = 1f;
	/// <summary>
	/// Zero selects a filled disc; any other value builds a ring whose inner vertices sit at this
	/// radius.
	/// </summary>
	public float innerRadius = 0f;
	public bool boxProjectUVcoords = false;
	public bool verticalConstruction = false;

	public bool loop = true;

	public bool generateUV2 = false;
	public UVRect textureRect2;
	public Vector2 uv2Offset = Vector2.zero;

	public bool uv2usesCurve = true;
	public AnimationCurve uvOffsetCurve;
	public float uvOffsetScaler = 0.01f;

	[Range(0f, 0.5f)]
	public float innerEdgeAA;
	[Range(0f, 0.5f)]
	public float outerEdgeAA;

	public bool trimGeneratedMesh = false;

	public bool debugPrintStats = false;

	private MeshBuilder meshBuilder;
	public Color32 color;
	public Color32 baseColor;

	public bool drawMeshGizmo;

	public bool autoGenerate;

	void Start () {
	}

	[ContextMenu("Generate")]
	public void Generate() {
		// The builder is created on the first call and sized for the layout chosen then; later
		// calls only Reset and reuse it.
		if(meshBuilder != null) {
			meshBuilder.Reset();
		}

		// Without box projection, centre and inner vertices take the rect's min corner and rim
		// vertices take its max corner.
		Vector2 defaultUV1 = new Vector2(textureRect.x, textureRect.y);
		Vector2 defaultUV2 = new Vector2(textureRect.xMax, textureRect.yMax);

		List<Vector2> uv2s = null;

		if(generateUV2) {
			uv2s = new List<Vector2>();
		}

		if(innerRadius == 0f) {
			if(verticalConstruction) {
				if(meshBuilder == null) {
					meshBuilder = new MeshBuilder(numPoints+1, numPoints*3);
				}


				meshBuilder.AddVertex(Vector3.zero, GetUVCoord(defaultUV1, Vector3.zero), baseColor);

				if(generateUV2) {
					uv2s.Add(GetUV2(Vector3.zero));
				}

				float angle = startAngle * Mathf.Deg2Rad;
				float deltaangle = endAngle* Mathf.Deg2Rad / (float)numPoints;

				// Runs numPoints/2 + 1 steps, each adding a vertex and its copy mirrored across
				// the x axis: numPoints 8 with startAngle 0 and endAngle 360 gives 5 pairs at 0,
				// 45, ..., 180 degrees.
				for(int i = 0; i < (numPoints/2)+1; i++) {
					// The first pair has no earlier pair to connect to, so triangles start with
					// the second pair.
					if(i >= 1) {
						meshBuilder.AddTriangleOffset(-2, -1, 0);
						meshBuilder.AddTriangleOffset(0, 1, -1);
					}

					Vector3 v = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
				
					meshBuilder.AddVertex(v, GetUVCoord(defaultUV2, v), color);

					if(generateUV2) {
						uv2s.Add(GetUV2(v));
					}

					v.y *= -1f;

					meshBuilder.AddVertex(v, GetUVCoord(defaultUV2, v), baseColor);

					if(generateUV2) {
						uv2s.Add(GetUV2(v));
					}
					
					angle += deltaangle;
				}



			} else {
				if(meshBuilder == null) {
					meshBuilder = new MeshBuilder(numPoints+1, numPoints*3);
				}

				meshBuilder.AddVertex(Vector3.zero, GetUVCoord(defaultUV1, Vector3.zero), baseColor);

				float angle = startAngle * Mathf.Deg2Rad;
				float deltaangle = endAngle * Mathf.Deg2Rad / (float)numPoints;
								
				for(int i = 0; i < numPoints; i++) {
					Vector3 v = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
				
					meshBuilder.AddVertex(v, GetUVCoord(defaultUV2, v), color);

					if(generateUV2) {
						uv2s.Add(GetUV2(v));
					}

					// Fan triangle from the centre; the last one wraps back to vertex 1, so this
					// layout always closes whatever loop is set to.
					meshBuilder.AddTriangle(0, i+1, i+2 <= numPoints ? i+2 : 1);
					
					angle += deltaangle;
				}
			}
		} else {
			// Vertices alternate inner then outer, so pair i uses indices 2i and 2i+1.
			int numverts = numPoints*2;
			
			if(meshBuilder == null) {
				meshBuilder = new MeshBuilder(numverts, numPoints*3*2);
			}
			
			float angle = startAngle * Mathf.Deg2Rad;
			float deltaangle = endAngle * Mathf.Deg2Rad / (float)numPoints;
						
			for(int i = 0; i < numPoints; i++) {
				Vector3 v = new Vector3(Mathf.Cos(angle) * innerRadius, Mathf.Sin(angle) * innerRadius, 0f);

				meshBuilder.AddVertex(v, GetUVCoord(defaultUV1, v), baseColor);

				if(generateUV2) {
					uv2s.Add(GetUV2(v));
				}

				Vector3 v2 = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);

				meshBuilder.AddVertex(v2, GetUVCoord(defaultUV2, v2), color);

				if(generateUV2) {
					uv2s.Add(GetUV2(v2));
				}

				int tri1 = i*2;
				int tri2 = (i*2)+1;
			
				// With loop off, the final quad is skipped and the arc stays open; otherwise the
				// modulo wraps it back to pair 0, e.g. numPoints 4 gives triangles (6,7,0) and
				// (7,0,1).
				if(!(i == numPoints-1 && !loop)) {
					meshBuilder.AddTriangle(tri1, tri2, (tri2+1)%numverts);
					meshBuilder.AddTriangle(tri2, (tri2+1)%numverts, (tri2+2)%numverts);
				}
				
				angle += deltaangle;
			}
		}


		if(outerEdgeAA > 0) {
			float angle = startAngle * Mathf.Deg2Rad;
			float deltaangle = endAngle * Mathf.Deg2Rad / (float)numPoints;
			// The fringe strip runs from the rim outward by outerEdgeAA and fades from color to
			// alpha 0, giving a soft edge.
			float edgeAARadius = radius+outerEdgeAA;
			
			Color32 transparentColor = color;
			transparentColor.a = 0;

			meshBuilder.EnsureVertexCapacity(meshBuilder.currentVertex + (numPoints*2));
			meshBuilder.EnsureTriangleCapacity(meshBuilder.currentTriangle + ((numPoints+1)*2));

			// Captured before any strip vertices are added, so the strip's triangle indices are
			// absolute and come after the vertices the body added.
			int triangleIndexStart = meshBuilder.currentVertex;
			
			// Uses numPoints+1 pairs so the last pair sits at the end of the span; each quad joins
			// pair i to pair i+1, hence the i < numPoints check.
			for(int i = 0; i < numPoints+1; i++) {
				Vector3 vert1 = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
				Vector3 vert2 = new Vector3(Mathf.Cos(angle) * edgeAARadius, Mathf.Sin(angle) * edgeAARadius, 0f);


				meshBuilder.AddVertex(vert1, GetUVCoord(defaultUV2, vert1), color);
				meshBuilder.AddVertex(vert2, GetUVCoord(defaultUV2, vert2), transparentColor);

				if(generateUV2) {
					uv2s.Add(GetUV2(vert1));
					uv2s.Add(GetUV2(vert2));
				}


				if(i < numPoints) {
					int thisTriIndex = triangleIndexStart + (i*2);

					meshBuilder.AddTriangle(thisTriIndex, thisTriIndex+1, thisTriIndex+3);
					meshBuilder.AddTriangle(thisTriIndex, thisTriIndex+3, thisTriIndex+2);
				}

				angle += deltaangle;
			}

		}


		if(innerEdgeAA > 0) {
			float angle = startAngle * Mathf.Deg2Rad;
			float deltaangle = endAngle * Mathf.Deg2Rad / (float)numPoints;
			// Mirrors the outer fringe on the hole's edge, fading inward from baseColor to
			// transparent.
			float edgeAARadius = innerRadius-innerEdgeAA;
			
			Color32 transparentColor = baseColor;
			transparentColor.a = 0;
			
			meshBuilder.EnsureVertexCapacity(meshBuilder.currentVertex + (numPoints*2));
			meshBuilder.EnsureTriangleCapacity(meshBuilder.currentTriangle + ((numPoints+1)*2));

			int triangleIndexStart = meshBuilder.currentVertex;

			for(int i = 0; i < numPoints+2; i++) {
				Vector3 innerVert1 = new Vector3(Mathf.Cos(angle) * innerRadius, Mathf.Sin(angle) * innerRadius, 0f);
				Vector3 innerVert2 = new Vector3(Mathf.Cos(angle) * edgeAARadius, Mathf.Sin(angle) * edgeAARadius, 0f);
				
				meshBuilder.AddVertex(innerVert1, GetUVCoord(defaultUV2, innerVert1), baseColor);
				meshBuilder.AddVertex(innerVert2, GetUVCoord(defaultUV2, innerVert2), transparentColor);

				if(generateUV2) {
					uv2s.Add(GetUV2(innerVert1));
					uv2s.Add(GetUV2(innerVert2));
				}
				
				if(i <= numPoints) {
					int thisTriIndex = triangleIndexStart + (i*2);

					meshBuilder.AddTriangle(thisTriIndex, thisTriIndex+1, thisTriIndex+3);
					meshBuilder.AddTriangle(thisTriIndex, thisTriIndex+3, thisTriIndex+2);
				}
				
				angle += deltaangle;
			}
			
		}
		
		if(trimGeneratedMesh) {
			meshBuilder.TrimToFit();
		}
		
		meshBuilder.UpdateMesh();

		if(generateUV2) {
			Vector2 defaultUV = Vector2.zero;

			// Pads with zero vectors up to meshBuilder.uvs.Capacity; Unity rejects a uv2 array
			// whose length differs from the mesh's vertex count.
			while(uv2s.Count < meshBuilder.uvs.Capacity) {
				uv2s.Add(defaultUV);
			}

			meshBuilder.mesh.uv2 = uv2s.ToArray();
		}

		meshBuilder.RecalculateBounds();

		GetComponent<MeshFilter>().sharedMesh = meshBuilder.mesh;

		if(debugPrintStats) {
			Debug.Log("MeshData:\nVerts: " + meshBuilder.mesh.vertexCount + "\nTriangles:" + meshBuilder.mesh.triangles.Length/3);
		}
	}

	/// <summary>
	/// Box projection maps the position into textureRect and can shift v by the offset curve,
	/// evaluated at x normalised to 0..1 across the diameter; for example, x = 0 samples the curve
	/// at 0.5.
	/// </summary>
	private Vector2 GetUVCoord(Vector2 defaultUV, Vector3 position) {
		if(boxProjectUVcoords) {
			Vector2 offset = Vector2.zero;

			if(uvOffsetCurve != null) {
				offset.y = uvOffsetCurve.Evaluate((position.x+radius)/(radius*2f))*uvOffsetScaler;
			}

			return GetBoxProjectedUVCoord(position, textureRect) + offset;
		} else {
			return defaultUV;
		}
	}

	/// <summary>
	/// Maps the square from -radius to radius on both axes onto texRect, so fringe vertices beyond
	/// radius fall outside the rect.
	/// </summary>
	private Vector2 GetBoxProjectedUVCoord(Vector3 position, UVRect texRect) {
		// Same normalisation on both axes, scaled by the rect's width and height: radius 2, x 1
		// gives u = texRect.x + 0.75 * texRect.width.
		return new Vector2(texRect.x+((position.x+radius)/(radius*2f))*texRect.width, texRect.y+((position.y+radius)/(radius*2f))*texRect.height);
	}

	/// <summary>
	/// Uses the same projection onto textureRect2, always shifted by uv2Offset and, when
	/// uv2usesCurve is set, also by the curve.
	/// </summary>
	private Vector2 GetUV2(Vector3 pos) {
		Vector2 uvOffset = uv2Offset;

		if(uvOffsetCurve != null && uv2usesCurve) {
			uvOffset.y += uvOffsetCurve.Evaluate((pos.x+radius)/(radius*2f))*uvOffsetScaler;
		}

		return GetBoxProjectedUVCoord(pos, textureRect2) + uvOffset;
	}

	/// <summary>
	/// With autoGenerate on, the mesh is rebuilt every time gizmos are drawn for the selected
	/// object.
	/// </summary>
	void OnDrawGizmosSelected() {
		if(autoGenerate) {
			Generate();
		}

		if(drawMeshGizmo) {
			DebugUtil.DebugDrawMeshGizmo(GetComponent<MeshFilter>().sharedMesh, transform, Color.magenta);
		}
	}

}
