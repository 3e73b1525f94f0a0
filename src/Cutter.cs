/*
 * Splits the meshes of 2D objects along a cut line into left and right pieces, interpolating z,
 * UVs, second UVs and colors at each crossing. Cut walks a list of SplittableMesh objects and
 * takes the line for each one's depth from SplitData. SetupLineData moves that line into the
 * object's local space. Then either IntersectMeshData cuts the visual triangles of each submesh,
 * or PhysicsCutter cuts only the physics outline. Triangles are sorted into two static
 * MeshBuilders shared by every Cutter, then copied into pooled builders and wrapped in pooled
 * SplitMesh objects by CreateGameObjectForMesh. Results and the parents to retire gather in an
 * Output; DeactivateSplitParents and ReturnSplitMesh hand parents and pieces back afterwards.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Unity.IL2CPP.CompilerServices;
using Debug = UnityEngine.Debug;

/// <summary>
/// IL2CPP leaves out its inserted null checks for this class, so every reference used in the loops
/// below has to be non-null before it is reached.
/// </summary>
[Il2CppSetOption(Option.NullChecks, false)]
public class Cutter : MonoBehaviour
{
    /// <summary>
    /// Pool for pieces created without physics polygons; ReturnSplitMesh puts such pieces back
    /// here.
    /// </summary>
    public ObjectPool meshPool = null;
    /// <summary>
    /// Pool for pieces created with non-empty physics polygons, picked in CreateGameObjectForMesh
    /// and matched in ReturnSplitMesh through _isFromPhysicsPool.
    /// </summary>
    public ObjectPool physicsMeshPool = null;

    /// <summary>
    /// Built fresh in Awake; CreateGameObjectForMesh asks it first for an object set aside for the
    /// parent before falling back to the pools.
    /// </summary>
    public PoolReservationManager reservationManager = null;

    //struct used to pass polys around efficiently; ideally we should be storing points in this format
    public struct Vertex
    {
        public Vector3 position;
        public Vector2 uv;
        public Vector2 uv2;
        public Color32 color;
        public Vertex(Vector3 pos, Vector2 uv, Color32 c, Vector2 uv2)
        {
            position = pos;
            this.uv = uv;
            this.uv2 = uv2;
            color = c;
        }

        /// <summary>
        /// Overwrites the fields in place; called on an array element such as tv[0] it changes the
        /// stored entry, whereas a copy such as var p1 = tv[l] would not.
        /// </summary>
        public void Set(Vector3 pos, Vector2 uv, Color32 c, Vector2 uv2)
        {
            this.position = pos;
            this.uv = uv;
            this.uv2 = uv2;
            this.color = c;
        }
    }

    /// <summary>
    /// Holds positions inside triangleVertices where crossing points were inserted, not vertices; a
    /// clean split leaves exactly two.
    /// </summary>
    private FastValueList<int> newVertices = new FastValueList<int>(4);
    /// <summary>
    /// Working polygon for one triangle being split: it starts with the three corners and grows as
    /// crossing points are inserted, reaching five entries for a clean split.
    /// </summary>
    private FastValueList<Vertex> triangleVertices = new FastValueList<Vertex>(8);
    /// <summary>
    /// One part of a split triangle, filled by WalkTriangleEdges; for a clean split each part has
    /// three or four entries and becomes one or two triangles.
    /// </summary>
    private FastValueList<Vertex> sideOne = new FastValueList<Vertex>(8);
    private FastValueList<Vertex> sideTwo = new FastValueList<Vertex>(8);

    /// <summary>
    /// Static, so every Cutter shares these two scratch builders; each submesh overwrites them, and
    /// their content must be copied out before the next cut, as IntersectSplittableMesh does.
    /// </summary>
    private static MeshBuilder _leftMeshBuilder;
    private static MeshBuilder _rightMeshBuilder;
    /// <summary>
    /// Empty builder whose mesh is built once in Awake and shared by all physics-only pieces;
    /// ReturnMeshBuilder never resets or pools it, and CreateGameObjectForMesh marks pieces using
    /// it as ignoreVisuals.
    /// </summary>
    private static MeshBuilder blankMeshBuilder = null;

    /// <summary>
    /// Cut line in the current mesh's local space, written by SetupLineData; only x and y enter the
    /// side tests.
    /// </summary>
    private Vector3 localPointOne;
    private Vector3 localPointTwo;

    Transform _debugXform;

    /// <summary>
    /// cached line data for extra speed
    /// </summary>
    private static float _lineDeltaX;
    /// <summary>
    /// Being static, the deltas are shared by all Cutter instances while localPointOne belongs to
    /// one instance, so GetSide combines this instance's start point with the deltas from the last
    /// SetupLineData call on any Cutter.
    /// </summary>
    private static float _lineDeltaY;

    /// <summary>
    /// Read as the uv2 source when IntersectMeshData receives null; it has 2048 entries, so vertex
    /// indices must stay below 2048 in that case, and each read gives a zero vector.
    /// </summary>
    private Vector2[]  BIG_EMPTY_V2_BUFFER = new Vector2[2048];

    /// <summary>
    /// Diagnostic counters summed across all instances and cleared only by ResetCounters.
    /// </summary>
    public static int numIntersectedTriangles = 0;
    public static int numNonIntersectedTriangles = 0;
    public static int numErrorTriangles = 0;
    public static int numMeshesCut = 0;
    public static int numObjectsCreated = 0;
    public static int numDegenerates = 0;
    public static float timeSpentBuildingMeshes = 0;

    /// <summary>
    /// Invoked for each piece CreateGameObjectForMesh builds, after the piece's OnCreated.
    /// </summary>
    public Action<SplitMesh> OnCreateMesh;

    //Debugging options
    public bool debugDrawMesh = false;
    /// <summary>
    /// When false, triangles are still sorted (and debug-drawn) but no pieces are made, so
    /// madeSplit stays false and the mesh is filed whole by its first vertex.
    /// </summary>
    public bool generateNewMeshes = true;

    /// <summary>
    /// The shared builders are created only on the first Awake of any Cutter; the blank builder
    /// gets UpdateMesh at once so its mesh exists before any physics-only piece uses it.
    /// </summary>
    void Awake ()
    {
        if (blankMeshBuilder == null)
        {
            blankMeshBuilder = new MeshBuilder(0,0);
            blankMeshBuilder.UpdateMesh();
        }

        if (_leftMeshBuilder == null)
        {
            _leftMeshBuilder = new MeshBuilder(3072, 1024);
        }
        if (_rightMeshBuilder == null)
        {
            _rightMeshBuilder = new MeshBuilder(3072, 1024);
        }

        // Each Cutter gets its own reservation manager, initialised with this Cutter.
        reservationManager = new PoolReservationManager();
        reservationManager.Init(this);
    }

    /// <summary>
    /// Collects one cut's results; the methods only append, so reuse across cuts needs Clear first.
    /// </summary>
    public class Output
    {
        /// <summary>
        /// Pieces, or whole meshes the line did not split, on each side; right holds those whose
        /// side test is positive.
        /// </summary>
        public FastList<SplittableMesh> left = new FastList<SplittableMesh>(128);
        public FastList<SplittableMesh> right = new FastList<SplittableMesh>(128);

        //The list of objects that should be destroyed after this cut.
        public FastList<SplittableMesh> splitParentObjects = new FastList<SplittableMesh>(128);

        /// <summary>
        /// Every SplitMesh created during the cut, both sides together.
        /// </summary>
        public FastList<SplitMesh> newObjects = new FastList<SplitMesh>(128);
        /// <summary>
        /// Areas PhysicsCutter did not assign to either side, appended per visual cut.
        /// </summary>
        public FastList<PhysicsCutter.OutputPoly> rejectedPhysicsAreas = new FastList<PhysicsCutter.OutputPoly>(8);

        public FastValueList<Vector2> snapPoints = new FastValueList<Vector2>(8);

        public void Clear()
        {
            left.Clear();
            right.Clear();
            splitParentObjects.Clear();
            newObjects.Clear();
            rejectedPhysicsAreas.Clear();
            snapPoints.Clear();
        }
    }

    /// <summary>
    /// For each mesh, asks splitData for the line at that mesh's world z and routes by
    /// ignoreVisuals: visual meshes are cut triangle by triangle, physics-only meshes by outline.
    /// Results are appended to output, and a new Output is made when none is passed.
    /// </summary>
    public void Cut(List<SplittableMesh> meshList, SplitData splitData, bool discardLeft = false, bool discardRight = false, Output output = null)
    {
        if (output == null)
        {
            output = new Output();
        }

        for (int i = 0; i < meshList.Count; i++)
        {
            var mesh = meshList[i];

            var line = splitData.GetLineAtZ(mesh.xform.position.z);
            if (!(mesh.ignoreVisuals))
            {
                IntersectSplittableMesh( mesh,  line.start, line.end , discardLeft, discardRight, output);
            } 
            else
            {
                IntersectPhysicsOnly(mesh, line.start, line.end , output);
            }
        }
    }

    /// <summary>
    /// Same loop as Cut, but every mesh goes through IntersectPhysicsOnly whatever its
    /// ignoreVisuals flag.
    /// </summary>
    public void CutPhysicsOnly(List<SplittableMesh> meshList, SplitData splitData, bool discardLeft = false, bool discardRight = false, Output output = null)
    {
        if (output == null)
        {
            output = new Output();
        }

        for (int i = 0; i < meshList.Count; i++)
        {
            var mesh = meshList[i];

            var line = splitData.GetLineAtZ(mesh.xform.position.z);


            IntersectPhysicsOnly(mesh, line.start, line.end , output);
        }
    }

    /// <summary>
    /// Cuts only the physics outline. PhysicsCutter returns left and right polygon lists, and each
    /// non-empty list becomes one piece built on the shared blank mesh, so it has no visible
    /// geometry. The parent is queued for retirement even when both lists are empty. A mesh without
    /// physics returns early and appears in no output list.
    /// </summary>
    public void IntersectPhysicsOnly(SplittableMesh mesh, Vector2 pointOne, Vector2 pointTwo, Output output)
    {
        // The world points get z = 0 when widened for InverseTransformPoint; the line is stored
        // before the hasPhysics check, so the side state changes either way.
        SetupLineData(mesh.xform.InverseTransformPoint(pointOne), mesh.xform.InverseTransformPoint(pointTwo));

        if (mesh.hasPhysics == false)
        {
            return;
        }

        var results = PhysicsCutter.CutPhysics(mesh, localPointOne, localPointTwo, output);

        var leftSplitMesh = results.left.Count > 0 ? CreateGameObjectForMesh(blankMeshBuilder, null, mesh, true, results.left) : null;
        var rightSplitMesh = results.right.Count > 0 ? CreateGameObjectForMesh(blankMeshBuilder, null, mesh, false, results.right) : null;

        if (leftSplitMesh != null)
        {
            output.newObjects.Add(leftSplitMesh);
            output.left.Add(leftSplitMesh.splittableMesh);
        }
        if (rightSplitMesh != null)
        {
            output.newObjects.Add(rightSplitMesh);
            output.right.Add(rightSplitMesh.splittableMesh);
        }

        output.splitParentObjects.Add(mesh);
    }

    /// <summary>
    /// Cuts each submesh separately into the shared builders, then copies each non-empty,
    /// non-discarded side into a pooled builder and a new piece that uses that submesh's material.
    /// A side holding every triangle still becomes a new piece, so the parent is retired whenever
    /// any piece was made. Example: a two-submesh mesh lying wholly right of the line yields two
    /// right pieces, and the mesh itself lands in splitParentObjects.
    /// </summary>
    public void IntersectSplittableMesh(SplittableMesh mesh, Vector2 pointOne, Vector2 pointTwo, bool discardLeft, bool discardRight, Output output)
    {
        _debugXform = mesh.xform;

        var meshFilter = mesh.meshFilter;
        var unityMesh = meshFilter.sharedMesh;

        SetupLineData(mesh.xform.InverseTransformPoint(pointOne), mesh.xform.InverseTransformPoint(pointTwo));

        var vertices = mesh.GetCachedVertices();
        var uvs = mesh.GetUVs();
        var uv2 = mesh.GetUV2();
        var colors = mesh.GetColors();

        bool madeSplit = false;

        // Physics outlines are cut once, with the first submesh; the first piece made on each
        // side takes that side's polygons, so later pieces come from the plain mesh pool.
        FastList<PhysicsCutter.OutputPoly> physicsPolysLeft = null;
        FastList<PhysicsCutter.OutputPoly> physicsPolysRight = null;

        for (int s = 0; s < unityMesh.subMeshCount; s++)
        {
            var triangles = mesh.GetCachedTriangles(s);


            // Emptying both shared builders per submesh means each piece holds only one submesh's
            // triangles and one material.
            _leftMeshBuilder.FastReset();
            _rightMeshBuilder.FastReset();

            // Room is set from 1.2 times the source index count ahead of the cut, because
            // IntersectMeshData writes straight into the builders' arrays without growing them;
            // vertex room is three per triangle slot.
            _leftMeshBuilder.EnsureTriangleCapacity(Mathf.FloorToInt(triangles.length * 1.2f));
            _leftMeshBuilder.EnsureVertexCapacity(_leftMeshBuilder.TriangleCapacity*3);
            _rightMeshBuilder.EnsureTriangleCapacity(Mathf.FloorToInt(triangles.length * 1.2f));
            _rightMeshBuilder.EnsureVertexCapacity(_leftMeshBuilder.TriangleCapacity*3);

            IntersectMeshData(vertices, uvs, uv2, colors, triangles, _leftMeshBuilder, _rightMeshBuilder);

            if (debugDrawMesh)
            {
                DebugUtil.DebugDrawMesh(_leftMeshBuilder, mesh.transform, Color.green);
                DebugUtil.DebugDrawMesh(_rightMeshBuilder, mesh.transform, Color.blue);
            }

            if (generateNewMeshes)
            {
                var material = mesh.meshRenderer.sharedMaterial;
                // With a single submesh the renderer's sharedMaterial is used; otherwise the
                // material at index s.
                if (unityMesh.subMeshCount > 1)
                {
                    material = mesh.sharedMaterials[s];
                }

                bool isFirstSubmesh = s == 0;

                //create physics polys
                PhysicsCutter.ConcavePolygonOutput physicsOutputLeft = null;
                // Runs only for s == 0; if that submesh gives no left triangles, physicsPolysLeft
                // stays set and goes to the first later submesh that does, and likewise on the
                // right.
                if (mesh.hasPhysics && isFirstSubmesh)
                {
                    physicsOutputLeft = PhysicsCutter.CutPhysics(mesh , localPointOne, localPointTwo,output);
                    output.rejectedPhysicsAreas.AddRange(physicsOutputLeft.rejectedAreas);
                    physicsPolysLeft = physicsOutputLeft.left;
                    physicsPolysRight = physicsOutputLeft.right;
                }

                if (!discardLeft && _leftMeshBuilder.currentTriangle > 0)
                {
                    // The static builder is reused for the next submesh, so its content is copied
                    // into a pooled builder sized by its triangle count; the piece owns that
                    // builder until ReturnSplitMesh hands it back.
                    var newBuilder = GlobalPools.GetMeshBuilder(_leftMeshBuilder.currentTriangle);
                    newBuilder.AddMeshBuilder(_leftMeshBuilder);

                    var leftSplitMesh = CreateGameObjectForMesh(newBuilder, material, mesh, true, physicsPolysLeft);
                    // Clearing gives these polygons to this piece alone, so later pieces on this
                    // side come from meshPool.
                    physicsPolysLeft = null;

                    output.newObjects.Add(leftSplitMesh);
                    output.left.Add(leftSplitMesh.splittableMesh);
                    madeSplit = true;
                }


                if (!discardRight && _rightMeshBuilder.currentTriangle > 0)
                {
                    var newBuilder = GlobalPools.GetMeshBuilder(_rightMeshBuilder.currentTriangle);
                    newBuilder.AddMeshBuilder(_rightMeshBuilder);

                    var rightSplitMesh = CreateGameObjectForMesh(newBuilder, material, mesh, false, physicsPolysRight);
                    physicsPolysRight = null;

                    output.newObjects.Add(rightSplitMesh);
                    output.right.Add(rightSplitMesh.splittableMesh);

                    madeSplit = true;
                }
            } //end if generateNewMeshes

            // Counts once per submesh, not per mesh, and also when generateNewMeshes is false.
            numMeshesCut++;

        } //end for each submesh

        //this is only valid if the object made a successful split
        if (madeSplit)
        {
            output.splitParentObjects.Add(mesh);
        }
        else
        {
            // No piece was made (both sides empty or discarded, or generateNewMeshes false), so
            // the whole mesh is filed by the side of its first vertex, even if it crosses the
            // line; a mesh with no vertices goes in neither list.
            if (vertices.Count > 0)
            {
                //the object didn't make a split, put it in the correct list
                if (GetSide(vertices[0]) == true)
                {
                    output.right.Add(mesh);
                }
                else
                {
                    output.left.Add(mesh);
                }

            }
        }


    }

    /// <summary>
    /// Sorts each triangle by the sign of the 2D cross product of its corners against the line and
    /// writes the results directly into the builders' arrays, after their current counts. Whole
    /// triangles are copied with fresh, unshared vertices; crossing triangles are split into a
    /// triangle and a quad on opposite sides. At the end the builders' lengths and counters are set
    /// from the local counts. The return value counts whole triangles placed on the right.
    /// </summary>
    public int IntersectMeshData(FastValueList<Vector3> vertices,  FastValueList<Vector2> uvs, FastValueList<Vector2> uv2, FastValueList<Color32> colors, FastValueList<int> triangles,  MeshBuilder leftMeshBuilder, MeshBuilder rightMeshBuilder)
    {
        int count = triangles.Count;

        float lineDeltaX = localPointTwo.x - localPointOne.x;
        float lineDeltaY = localPointTwo.y - localPointOne.y;

        float lineStartX = localPointOne.x;
        float lineStartY = localPointOne.y;


        var ignoreLeft = leftMeshBuilder == null;
        var ignoreRight = rightMeshBuilder == null;

        Vector3[] leftVerts = null;
        Vector2[] leftUVS = null;
        Vector2[] leftUV2 = null;
        Color32[] leftColors = null;
        int[] leftIndices = null;

        // Local copies of the counters; leftTriCount counts indices, three per triangle, and is
        // divided by 3 only when written back.
        int leftVertexCount = leftMeshBuilder.currentVertex;
        int leftTriCount = leftMeshBuilder.currentTriangle;

        if (!ignoreLeft)
        {
            leftVerts = leftMeshBuilder.vertices.array;
            leftUVS = leftMeshBuilder.uvs.array;
            leftUV2 = leftMeshBuilder.uv2.array;
            leftColors = leftMeshBuilder.colors.array;
            leftIndices = leftMeshBuilder.indices.array;
        }



        Vector3[] rightVerts = null;
        Vector2[] rightUVS = null;
        Vector2[] rightUV2 = null;
        Color32[] rightColors = null;
        int[] rightIndices = null;

        int rightVertexCount = rightMeshBuilder.currentVertex;
        int rightTriCount = rightMeshBuilder.currentTriangle;

        if (!ignoreRight)
        {
            rightVerts = rightMeshBuilder.vertices.array;
            rightUVS = rightMeshBuilder.uvs.array;
            rightUV2 = rightMeshBuilder.uv2.array;
            rightColors = rightMeshBuilder.colors.array;
            rightIndices = rightMeshBuilder.indices.array;
        }






        int vOne, vTwo, vThree;
        Vector3 vertOne = new Vector3(), vertTwo = new Vector3(), vertThree = new Vector3();
        Vector2 uOne = new Vector2(), uTwo = new Vector2(), uThree = new Vector2();
        Vector2 u2One = new Vector2(), u2Two = new Vector2(), u2Three = new Vector2();
        int side = 0;
        int cC = 0, cN = 0, cE = 0;

        // Raw arrays are indexed directly, so every index in tris must lie within the vertex, uv
        // and color arrays.
        int[] tris = triangles.array;
        Vector3[] verts = vertices.array;
        Color32[] cols = colors.array;

        Vector2[] uvArr = uvs.array;
        Vector2[] uvArr2 = uv2 != null ? uv2.array : BIG_EMPTY_V2_BUFFER;
       
        Vertex[] tv = triangleVertices.array;

        for (int i = 0; i < count; i += 3)
        {
            vOne = tris[i];
            vTwo = tris[i + 1];
            vThree = tris[i + 2];

            // Only a repeated first and second index is skipped as degenerate; other zero-area
            // triangles go through the normal tests.
            if (vOne == vTwo)
            {
                numDegenerates++;
                continue;
            }

            vertOne = verts[vOne];
            vertTwo = verts[vTwo];
            vertThree = verts[vThree];



            // Each corner adds +1 when its cross product is positive and -1 otherwise, so a corner
            // exactly on the line counts -1, and the sum is 3, -3 or a mixed ±1. Example: line
            // (0,0) to (1,0) with corners (0,1), (1,1), (0,-1) gives +1 +1 -1 = 1, so the triangle
            // is split.
            side = 0;
            side += lineDeltaX * (vertOne.y - lineStartY) - lineDeltaY * (vertOne.x - lineStartX) > 0 ? 1 : -1;
            side += lineDeltaX * (vertTwo.y - lineStartY) - lineDeltaY * (vertTwo.x - lineStartX) > 0 ? 1 : -1;
            side += lineDeltaX * (vertThree.y - lineStartY) - lineDeltaY * (vertThree.x - lineStartX) > 0 ? 1 : -1;

            //if all the points are on the same side, do not intersect, just shove the entire triangle into the appropriate mesh builder
            if (side == 3)
            {
                //add to right mesh
                if (ignoreRight == false)
                {
                    // The positive side goes to the right builder, matching GetSide returning
                    // true.
                    rightVerts[rightVertexCount] = vertOne;
                    rightUVS[rightVertexCount] = uvArr[vOne];
                    rightUV2[rightVertexCount] = uvArr2[vOne];
                    rightColors[rightVertexCount] = cols[vOne];
                    rightIndices[rightTriCount++] = rightVertexCount;
                    rightVertexCount++;

                    rightVerts[rightVertexCount] = vertTwo;
                    rightUVS[rightVertexCount] = uvArr[vTwo];
                    rightUV2[rightVertexCount] = uvArr2[vTwo];
                    rightColors[rightVertexCount] = cols[vTwo];
                    rightIndices[rightTriCount++] = rightVertexCount;
                    rightVertexCount++;

                    rightVerts[rightVertexCount] = vertThree;
                    rightUVS[rightVertexCount] = uvArr[vThree];
                    rightUV2[rightVertexCount] = uvArr2[vThree];
                    rightColors[rightVertexCount] = cols[vThree];
                    rightIndices[rightTriCount++] = rightVertexCount;
                    rightVertexCount++;

                    numNonIntersectedTriangles++;
                    cC++;
                }
            }
            else if (side == -3)
            {
                //add to left mesh
                if (ignoreLeft == false)
                {
                    leftVerts[leftVertexCount] = vertOne;
                    leftUVS[leftVertexCount] = uvArr[vOne];
                    leftUV2[leftVertexCount] = uvArr2[vOne];
                    leftColors[leftVertexCount] = cols[vOne];
                    leftIndices[leftTriCount++] = leftVertexCount;
                    leftVertexCount++;

                    leftVerts[leftVertexCount] = vertTwo;
                    leftUVS[leftVertexCount] = uvArr[vTwo];
                    leftUV2[leftVertexCount] = uvArr2[vTwo];
                    leftColors[leftVertexCount] = cols[vTwo];
                    leftIndices[leftTriCount++] = leftVertexCount;
                    leftVertexCount++;

                    leftVerts[leftVertexCount] = vertThree;
                    leftUVS[leftVertexCount] = uvArr[vThree];
                    leftUV2[leftVertexCount] = uvArr2[vThree];
                    leftColors[leftVertexCount] = cols[vThree];
                    leftIndices[leftTriCount++] = leftVertexCount;
                    leftVertexCount++;

                    numNonIntersectedTriangles++;
                    cN++;
                }
            }
            else
            {
                //do intersect this one
                newVertices.length = 0;

                // Setting length to 3 and overwriting the first three entries reuses the list's
                // storage; tv is its backing array, so the Set calls below land in the list.
                triangleVertices.length = 3;



                tv[0].Set(vertOne,uvArr[vOne],cols[vOne],uvArr2[vOne]);
                tv[1].Set(vertTwo,uvArr[vTwo],cols[vTwo],uvArr2[vTwo]);
                tv[2].Set(vertThree,uvArr[vThree],cols[vThree],uvArr2[vThree]);


                double xx, yy;

                // The bound is re-read on each pass because Insert grows the list, and the modulo
                // wraps the last edge back to entry 0 using the current length.
                for (int l = 0; l < triangleVertices.length; l++)
                {
                    var p1 = tv[l];
                    var p2 = tv[(l + 1) % triangleVertices.length];

                    // Tests edge p1→p2 against the line's two local points in double precision; on
                    // a hit, xx and yy hold the crossing point.
                    var hit = Util.IntersectLineSegmentsDouble(p1.position.x, p1.position.y, p2.position.x, p2.position.y, localPointOne.x, localPointOne.y, localPointTwo.x, localPointTwo.y, out xx, out yy);

                    if (hit)
                    {
                        double deltaX = p2.position.x - p1.position.x;
                        double uvFac = 0;

                        // An edge with almost no x extent takes its factor from y. Example: p1
                        // (1,0), p2 (1,4) crossed at (1,1) gives 1/4 = 0.25, while p1 (0,0), p2
                        // (2,4) crossed at (1,2) uses x and gives 1/2 = 0.5.
                        if(deltaX < 0.00001 && deltaX > -0.00001)
                        {
                            uvFac = (yy - p1.position.y) / (p2.position.y - p1.position.y);
                        }
                        else
                        {
                            uvFac = (xx - p1.position.x)/deltaX;
                        }
                        

                        // A negative factor is flipped, e.g. -0.001 becomes 0.001.
                        if (uvFac < 0)
                            uvFac = -uvFac;

                        // z, both UV sets and color use the same factor, so the new vertex sits on
                        // the edge in 3D with matching attributes.
                        var zAxis = p1.position.z + (p2.position.z - p1.position.z) * uvFac;

                        var newUV = new Vector2((float)(p1.uv.x + (p2.uv.x-p1.uv.x)*uvFac),(float)(p1.uv.y + (p2.uv.y-p1.uv.y)*uvFac));
                        var newUV2 = new Vector2((float)(p1.uv2.x + (p2.uv2.x-p1.uv2.x)*uvFac),(float)(p1.uv2.y + (p2.uv2.y-p1.uv2.y)*uvFac));
                        var newColor = Color32.LerpUnclamped(p1.color, p2.color, (float)uvFac);

                        // Stepping l first puts the new vertex right after p1 and makes the next
                        // pass start at p2, so neither half of the split edge is tested again.
                        l++;

                        triangleVertices.Insert(l, new Vertex(new Vector3((float)xx, (float)yy, (float)zAxis), newUV, newColor, newUV2));

                        // Records where the crossing sits; for corners A,B,C crossed on AB and
                        // then BC, the list becomes A,P,B,Q,C and newVertices holds 1 and 3.
                        newVertices.Add(l);

                    }
                }

                // With fewer or more than two crossings, the triangle is kept whole on the side of
                // its centroid instead of being split.
                if (newVertices.Count != 2)
                {
                    HandleErrorTriangle();

                    var center = Util.CalculateCentroid(vertOne, vertTwo, vertThree);
                    var theSide = this.GetSide(center);

                    if (theSide == false && ignoreLeft == false)
                    {
                        leftVerts[leftVertexCount] = vertOne;
                        leftUVS[leftVertexCount] = uvArr[vOne];
                        leftUV2[leftVertexCount] = uvArr2[vOne];
                        leftColors[leftVertexCount] = cols[vOne];
                        leftIndices[leftTriCount++] = leftVertexCount;
                        leftVertexCount++;

                        leftVerts[leftVertexCount] = vertTwo;
                        leftUVS[leftVertexCount] = uvArr[vTwo];
                        leftUV2[leftVertexCount] = uvArr2[vTwo];
                        leftColors[leftVertexCount] = cols[vTwo];
                        leftIndices[leftTriCount++] = leftVertexCount;
                        leftVertexCount++;

                        leftVerts[leftVertexCount] = vertThree;
                        leftUVS[leftVertexCount] = uvArr[vThree];
                        leftUV2[leftVertexCount] = uvArr2[vThree];
                        leftColors[leftVertexCount] = cols[vThree];
                        leftIndices[leftTriCount++] = leftVertexCount;
                        leftVertexCount++;

                        cN++;
                    }
                    else if (theSide == true && ignoreRight == false)
                    {
                        rightVerts[rightVertexCount] = vertOne;
                        rightUVS[rightVertexCount] = uvArr[vOne];
                        rightUV2[rightVertexCount] = uvArr2[vOne];
                        rightColors[rightVertexCount] = cols[vOne];
                        rightIndices[rightTriCount++] = rightVertexCount;
                        rightVertexCount++;

                        rightVerts[rightVertexCount] = vertTwo;
                        rightUVS[rightVertexCount] = uvArr[vTwo];
                        rightUV2[rightVertexCount] = uvArr2[vTwo];
                        rightColors[rightVertexCount] = cols[vTwo];
                        rightIndices[rightTriCount++] = rightVertexCount;
                        rightVertexCount++;

                        rightVerts[rightVertexCount] = vertThree;
                        rightUVS[rightVertexCount] = uvArr[vThree];
                        rightUV2[rightVertexCount] = uvArr2[vThree];
                        rightColors[rightVertexCount] = cols[vThree];
                        rightIndices[rightTriCount++] = rightVertexCount;
                        rightVertexCount++;

                        cC++;
                    }

                    numErrorTriangles++;

                }
                else
                {
                    sideOne.Clear();

                    // Walking forward from the first crossing to the second collects one part
                    // including both crossings; in the A,P,B,Q,C example that is P,B,Q.
                    WalkTriangleEdges(triangleVertices, newVertices[0], newVertices[1], 1, sideOne);

                    sideTwo.Clear();

                    // The reverse walk collects the rest, Q,C,A,P, so both parts share the
                    // crossing points and keep the source winding order.
                    WalkTriangleEdges(triangleVertices, newVertices[1], newVertices[0], 1, sideTwo);

                    // The first part's centroid decides its side, and the second part always goes
                    // to the other builder.
                    var center = CalculateCentroid(sideOne.array, sideOne.length);
                    var theSide = this.GetSide(center);

                    if (theSide == true)
                    {
                        AddTrianglesToMeshFast(sideOne,rightVerts,rightUVS,rightColors,rightUV2,rightIndices, ref rightVertexCount, ref rightTriCount);
                        AddTrianglesToMeshFast(sideTwo,leftVerts,leftUVS,  leftColors,leftUV2, leftIndices, ref leftVertexCount, ref leftTriCount);
                    }
                    else
                    {
                        AddTrianglesToMeshFast(sideOne,leftVerts,leftUVS, leftColors, leftUV2, leftIndices, ref leftVertexCount, ref leftTriCount);
                        AddTrianglesToMeshFast(sideTwo,rightVerts,rightUVS, rightColors, rightUV2, rightIndices, ref rightVertexCount, ref rightTriCount);
                    }

                    cE++;
                    numIntersectedTriangles++;
                }
            }
        }

        // Writing the counts back makes the builders' lists and counters match what was written to
        // their arrays.
        leftMeshBuilder.vertices.length = leftMeshBuilder.uvs.length = leftMeshBuilder.colors.length = leftMeshBuilder.uv2.length = leftMeshBuilder.currentVertex = leftVertexCount;
        leftMeshBuilder.indices.length = leftTriCount;
        leftMeshBuilder.currentTriangle = leftTriCount/3;

        rightMeshBuilder.vertices.length = rightMeshBuilder.uvs.length  = rightMeshBuilder.colors.length = rightMeshBuilder.uv2.length  = rightMeshBuilder.currentVertex = rightVertexCount;
        rightMeshBuilder.indices.length = rightTriCount;
        rightMeshBuilder.currentTriangle = rightTriCount/3;

        return cC;
    }

    /// <summary>
    /// Stores each polygon's points as physics shape i on the piece, in list order; a null piece is
    /// skipped.
    /// </summary>
    static void AssignPolygonsToObject(SplitMesh splitMesh,FastList<PhysicsCutter.OutputPoly> polygons)
    {
        if (splitMesh == null)
            return;




        for (int i = 0; i < polygons.Count; i++)
        {
            var poly = polygons[i];
            splitMesh.splittableMesh.SetPhysics(i, poly.points);
        }
    }

    /// <summary>
    /// Hands every parent queued in output.splitParentObjects to MeshDeactivationManager as one
    /// list.
    /// </summary>
    public void DeactivateSplitParents(Output output)
    {
        MeshDeactivationManager.DeactivateList(output.splitParentObjects);
    }

    /// <summary>
    /// The second parameter is a Vector2, so the second point loses its z and localPointTwo.z
    /// becomes 0; only x and y are used afterwards. The deltas go to the static fields read by
    /// GetSide.
    /// </summary>
    public void SetupLineData(Vector3 localPt1, Vector2 localPt2)
    {
        localPointOne = localPt1;
        localPointTwo = localPt2;

        _lineDeltaX = localPointTwo.x - localPointOne.x;
        _lineDeltaY = localPointTwo.y - localPointOne.y;
    }

    /// <summary>
    /// True when the cross product of the line direction and the point's offset from localPointOne
    /// is positive, the side sent to the right builder; z is ignored. Example: line (0,0) to (1,0)
    /// and point (0,1) give 1·1 − 0·0 = 1, so true; a point on the line gives false.
    /// </summary>
    bool GetSide(Vector3 testPos)
    {
        return (_lineDeltaX * (testPos.y - localPointOne.y)) - (_lineDeltaY * (testPos.x - localPointOne.x)) > 0;
    }

    public bool GetSide(Vector2 testPos)
    {
        return (_lineDeltaX * (testPos.y - localPointOne.y)) - (_lineDeltaY * (testPos.x - localPointOne.x)) > 0;
    }

    /// <summary>
    /// Self-contained variant that uses its own endpoints and reads neither the instance line nor
    /// the static deltas.
    /// </summary>
    public static bool GetSide(Vector2 localPointOne, Vector2 localPointTwo, Vector2 testPos)
    {
        float lineDeltaX = localPointTwo.x - localPointOne.x;
        float lineDeltaY = localPointTwo.y - localPointOne.y;

        return (lineDeltaX * (testPos.y - localPointOne.y)) - (lineDeltaY * (testPos.x - localPointOne.x)) > 0;
    }


    /// <summary>
    /// Appends vertices from startIndex, stepping by direction and wrapping at both ends of the
    /// list, until endIndex is reached, which is appended too, so both ends are included. When
    /// start equals end the walk goes once round the whole list and adds that vertex twice.
    /// </summary>
    FastValueList<Vertex> WalkTriangleEdges(FastValueList<Vertex> vertexList, int startIndex, int endIndex, int direction, FastValueList<Vertex> newVertices)
    {
        int length = vertexList.length;
        var vArr = vertexList.array;

        int next = startIndex;

        do
        {
            newVertices.AddFast(vArr[next]);

            next += direction;

            if (next < 0)
            {
                next = length - 1;
            }
            if (next >= length)
            {
                next = 0;
            }

        } while (next != endIndex);

        newVertices.AddFast(vArr[next]);

        return newVertices;
    }

    /// <summary>
    /// Writes the first three vertices as one triangle and, when there are four, adds a second
    /// triangle 0,2,3, fanning the quad from its first vertex in the same order. The two triangles
    /// share no vertices, so a quad takes six vertex slots; vtx and tri advance through ref.
    /// Entries beyond four are not written.
    /// </summary>
    void AddTrianglesToMeshFast(FastValueList<Vertex> triangleVertices, Vector3[] verts, Vector2[] uvs, Color32[] colors, Vector2[] uv2s, int[] indices, ref int vtx, ref int tri )
    {
        var vertOne = triangleVertices[0];
        var vertTwo = triangleVertices[1];
        var vertThree = triangleVertices[2];

        verts[vtx] = vertOne.position;uvs[vtx] = vertOne.uv;colors[vtx] = vertOne.color;uv2s[vtx] = vertOne.uv2;
        indices[tri++] = vtx;vtx++;

        verts[vtx] = vertTwo.position;uvs[vtx] = vertTwo.uv;colors[vtx] = vertTwo.color;uv2s[vtx] = vertTwo.uv2;
        indices[tri++] = vtx;vtx++;

        verts[vtx] = vertThree.position;uvs[vtx] = vertThree.uv;colors[vtx] = vertThree.color;uv2s[vtx] = vertThree.uv2;
        indices[tri++] = vtx;vtx++;

        if (triangleVertices.length == 4)
        {
            var vertFour = triangleVertices[3];

            verts[vtx] = vertOne.position;uvs[vtx] = vertOne.uv;colors[vtx] = vertOne.color;uv2s[vtx] = vertOne.uv2;
            indices[tri++] = vtx;vtx++;

            verts[vtx] = vertThree.position;uvs[vtx] = vertThree.uv;colors[vtx] = vertThree.color;uv2s[vtx] = vertThree.uv2;
            indices[tri++] = vtx;vtx++;

            verts[vtx] = vertFour.position;uvs[vtx] = vertFour.uv;colors[vtx] = vertFour.color;uv2s[vtx] = vertFour.uv2;
            indices[tri++] = vtx;vtx++;
        }
    }

    /// <summary>
    /// Takes an object reserved for the parent or, failing that, one from the pool matching whether
    /// polygons come along. It then points the object at the builder, copies transform, material,
    /// sorting and flags from the parent, assigns polygons and registers it as a child. Returns
    /// null only for a null builder.
    /// </summary>
    SplitMesh CreateGameObjectForMesh(MeshBuilder meshBuilder, Material originalMaterial, SplittableMesh originalObject, bool isLeft, FastList<PhysicsCutter.OutputPoly> physicsPolygons)
    {
        if (meshBuilder == null)
        {
            Debug.LogError("NULL MESHBUILDER in CreateGameObjectForMesh!!!",originalObject);
            return null;
        }

        // Non-empty polygons decide both the reservation lookup and the pool used;
        // _isFromPhysicsPool records this for ReturnSplitMesh.
        bool alreadyReserved = physicsPolygons != null && physicsPolygons.Count > 0;

        bool reinitialize = false;

        SplitMesh splitMesh = reservationManager.GetReservedPoolObject(originalObject, alreadyReserved);
        if (splitMesh == null)
        {
            splitMesh = (alreadyReserved ? physicsMeshPool : meshPool).GetObject<SplitMesh>();

        }else
        {
            // A reserved object keeps its current layer; only objects fresh from a pool copy the
            // parent's layer below.
            reinitialize = true;
        }

        splitMesh._isFromPhysicsPool = alreadyReserved;

        splitMesh.meshBuilder = meshBuilder;
        splitMesh.splittableMesh.meshBuilder = meshBuilder;

        // The blank builder's mesh was built once in Awake and is shared, so it is not rebuilt for
        // each piece.
        if (blankMeshBuilder != meshBuilder)
        {
            meshBuilder.UpdateMesh();
        }

        splitMesh.xform.position = originalObject.xform.position;
        splitMesh.xform.localRotation = originalObject.xform.rotation;
        splitMesh.xform.localScale = originalObject.xform.localScale;

        splitMesh.meshRenderer.sharedMaterial = originalMaterial;
        splitMesh.meshFilter.sharedMesh = meshBuilder.mesh;

        splitMesh.meshRenderer.sortingLayerID = originalObject.meshRenderer.sortingLayerID;
        splitMesh.meshRenderer.sortingOrder = originalObject.meshRenderer.sortingOrder;

        splitMesh.parentObject = originalObject;
        splitMesh.parent = originalObject.xform.gameObject;

        if (alreadyReserved)
        {
            AssignPolygonsToObject(splitMesh, physicsPolygons);
        }

        var splitSplittable = splitMesh.splittableMesh;

        splitSplittable.rootSplittableMesh = originalObject.rootSplittableMesh;
        splitSplittable.IsVisible = originalObject.IsVisible;
        // Pieces on the blank builder carry no visuals, so a later Cut sends them through
        // IntersectPhysicsOnly.
        splitMesh.splittableMesh.ignoreVisuals = meshBuilder == blankMeshBuilder;
        splitSplittable.solidPhysics = originalObject.solidPhysics;
        splitSplittable.isReflective = originalObject.isReflective;

        if (!reinitialize)
        {
            splitMesh.gameObject.layer = splitMesh.parent.layer;
        }

        splitMesh.RecalculateBounds();

        originalObject.children.Add(splitMesh);

        splitMesh.OnCreated();

        if (OnCreateMesh != null)
            OnCreateMesh(splitMesh);

        return splitMesh;
    }

    void HandleErrorTriangle()
    {

    }

    /// <summary>
    /// Zeroes the static diagnostics shared by all instances.
    /// </summary>
    public static void ResetCounters()
    {
        numObjectsCreated = 0;
        numDegenerates = 0;
        numMeshesCut = 0;
        numErrorTriangles = 0;
        numNonIntersectedTriangles = 0;
        numIntersectedTriangles = 0;
        timeSpentBuildingMeshes = 0;
    }

    /// <summary>
    /// Averages x and y over the first len entries, dropping z; with len 0 the float division gives
    /// NaN.
    /// </summary>
    public static Vector2 CalculateCentroid(Vertex[] arr, int len)
    {
        float cX = 0, cY = 0;

        {
            for (int i = 0; i < len; i++)
            {
                var v = arr[i].position;

                cX += v.x;
                cY += v.y;
            }
        }

        return new Vector2(cX / len, cY / len);
    }

    /// <summary>
    /// Null and the shared blank builder are ignored; any other builder is reset and returned to
    /// GlobalPools, so nothing may keep using it afterwards.
    /// </summary>
    public void ReturnMeshBuilder(MeshBuilder meshBuilder)
    {
        if (meshBuilder == null)
            return;

        if (meshBuilder == blankMeshBuilder)
        {
            return;
        }
        meshBuilder.Reset();

        GlobalPools.ReturnMeshBuilder(meshBuilder);
    }

    /// <summary>
    /// Resets the piece and returns its builder, then clears both builder references so the pooled
    /// object holds none. The piece goes back to the pool it was taken from, chosen by
    /// _isFromPhysicsPool.
    /// </summary>
    public void ReturnSplitMesh(SplitMesh mesh)
    {
        mesh.PoolReset();

        ReturnMeshBuilder(mesh.meshBuilder);

        mesh.meshBuilder = null;
        mesh.splittableMesh.meshBuilder = null;

        if (mesh._isFromPhysicsPool)
            physicsMeshPool.PutObject(mesh.gameObject);
        else
            meshPool.PutObject(mesh.gameObject);
    }

    /// <summary>
    /// Adds an inspector context-menu entry that prints the GlobalPools debug info.
    /// </summary>
    [ContextMenu("Print Pool Debug Info")]
    void PrintPoolDebugInfo()
    {
        GlobalPools.PrintDebugInfo();
    }
}
