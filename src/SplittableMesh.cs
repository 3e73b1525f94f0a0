/*
 * Holds the per-object geometry a line split works on: vertices, per-submesh triangles, UVs,
 * colors and EdgeCollider2D points. Each is read lazily from an ISplittableMeshAdapter if there is
 * one, otherwise from the MeshFilter's shared mesh or the colliders, and an attached MeshBuilder's
 * arrays take precedence over all of these. Enabled static meshes sit in the shared meshList and
 * dynamic ones in dynamicMeshList, and the splitter walks these lists. Awake gathers components,
 * caches the physics points and computes a local-space bounding circle, and Start makes an uncut
 * object its own root and fills the visual caches. SetPhysics and ClearPhysics reuse a growing set
 * of colliders, and IsVisible hides an object and its cut pieces together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplittableMesh : MonoBehaviour {

	/// <summary>
	/// Registry of enabled, non-dynamic meshes; OnEnable and OnDisable keep it in step, and
	/// MarkDynamic moves entries between this list and dynamicMeshList.
	/// </summary>
	public static FastList< SplittableMesh > meshList = new FastList< SplittableMesh >( 256 );
  /// <summary>
  /// Registry of meshes flagged dynamic; Awake adds to it when isDynamic is already set in the
  /// inspector.
  /// </summary>
  public static FastList< SplittableMesh > dynamicMeshList = new FastList< SplittableMesh >( 16 );

  [NonSerialized] public MeshFilter       meshFilter;
	[NonSerialized] public MeshRenderer     meshRenderer;
	[NonSerialized] public Transform        xform;
  /// <summary>
  /// World position the object had before any split shifted it; Awake records it, and the
  /// UnsplitPosition setter and ForceDynamicResplit overwrite it.
  /// </summary>
  [NonSerialized] public Vector3          unsplitPosition = Vector3.zero;
  /// <summary>
  /// Number of colliders, counted from the start of edgePhysicsList, that are in use; ClearPhysics,
  /// OnEnable and OnDisable touch only that many, while the rest stay attached for reuse.
  /// </summary>
  [NonSerialized] int                     usedPhysics = 0;

  [NonSerialized] List< EdgeCollider2D > edgePhysicsList = new List< EdgeCollider2D >();
  /// <summary>
  /// SplitMesh component on this object, if any; Start treats a null value as an original, uncut
  /// mesh.
  /// </summary>
  [NonSerialized] public SplitMesh splitMesh;
  	
  /// <summary>
  /// Original mesh this piece descends from; Start sets it to this for an uncut mesh, and
  /// UnsplitPosition and GetUV2 read from it.
  /// </summary>
  [NonSerialized] public SplittableMesh rootSplittableMesh;

  /// <summary>
  /// Pieces this mesh was cut into; a non-empty list makes IsCut true, and Splitter.Unsplit clears
  /// it.
  /// </summary>
  [NonSerialized] public FastList< SplitMesh > children = new FastList< SplitMesh >( 4 );

  [NonSerialized] public ISplittableMeshAdapter meshAdapter;

  /// <summary>
  /// Filled in Start only when the shared mesh has more than one submesh, and null otherwise.
  /// </summary>
  [NonSerialized] public Material[] sharedMaterials;

	/// <summary>
	/// Set by MarkDynamic; setting it to true also drops the stored convex hull.
	/// </summary>
	[NonSerialized] public bool dynamicBoundingCircle = false;
	[NonSerialized] public bool hasPhysics = false;
	[NonSerialized] public MovingPlatform movingPlatform = null;
	/// <summary>
	/// Set by SetUV2; GetUV2 checks this flag on the root, not on the calling instance.
	/// </summary>
	[NonSerialized] public bool hasUV2 = false;

  /// <summary>
  /// When present, every cache getter returns this builder's arrays instead of its own cached data.
  /// </summary>
  [NonSerialized] public MeshBuilder meshBuilder;

  [Tooltip( "If true, this object will be re-split every frame." )]
	public bool isDynamic         = false;
	
  [Tooltip( "Physics colliders will be ignored, only the mesh data will be split." )]
	public bool ignorePhysics     = false;

  [Tooltip( "Mesh data will be unused and discarded - only the physics will be split." )]
	public bool ignoreVisuals     = false;

  [Tooltip( "When this object is split, if it has solid physics it tries to make the final object solid as well." )]
	public bool solidPhysics      = true;

  [Tooltip( "if true, this collider will try and snap it's ledges together after a shift is performed." )]
	public bool canPhysicsSnap    = true;
	
  [Tooltip( "Lasers will bounce off of this" )]
	public bool isReflective      = false;

	[Tooltip( "When this object is split, the child objects will have their physics bounds validated - objects that are too small have their physics rejected." )]
	public bool validateChildPhysics = true;

  [Tooltip( "Some objects (like retractable doors) will be static most of the time. For the collider query system to work they NEED this checked.")]
  public bool canChangePosition = false;

	[Tooltip( "When a split is active, this object will not be parallaxed. It might move around in the background though." )]
  public bool lockParallaxOnSplit = false;

  [Tooltip( "If this SplittableMesh is nested inside another SplittableMesh, it will REPARENT itself on awake." )]
  public bool isParented = false;

	public Vector2 boundingCircleCenter;
	public float boundingCircleRadius;

  // Transforms may not be uniform, so it's not safe to cache post-transform circle data
  public List< Vector2 > convexHull;

  public bool IsCut
  {
    get { return children.length > 0; }
  }

  /// <summary>
  /// The getter reads from the root, so every piece of one object reports the original's position.
  /// The setter writes this instance's field, moves the transform and resplits at once.
  /// </summary>
  public Vector3 UnsplitPosition
  {
    get { return rootSplittableMesh.unsplitPosition; }
    set
    {
      unsplitPosition = value;
      xform.position = value;
      DynamicResplit();
    }
  }

  /// <summary>
  /// Tweens the UnsplitPosition property by name, so each tween step runs its setter and resplits
  /// the mesh at the new position.
  /// </summary>
  public GoTween TweenPosition( Vector3 newPosition, float duration, GoEaseType easeType = GoEaseType.QuadInOut, bool staticResplitOnUpdate = true )
  {
    GoTweenConfig posTweenConfig = new GoTweenConfig().vector3Prop( "UnsplitPosition", newPosition ).setEaseType( easeType );
    return Go.to( this, duration, posTweenConfig );
  }

  void Awake()
  {
    // A nested mesh moves up to its grandparent, or to the scene root when the parent has no
    // parent, so it stops following the enclosing mesh's transform.
    if ( isParented )
		{
			xform = transform;
			if ( xform.parent != null )
			{
				xform.parent = xform.parent.parent;
			}
		}

		// Order matters: CreatePhysicsCache reads the collider list that SetReferences fills, and
		// GenerateBoundingCircle reads both that cache and usedPhysics.
		SetReferences();
		CreatePhysicsCache();
		unsplitPosition = xform.position;
		GenerateBoundingCircle();


    // A mesh that is dynamic from the start joins dynamicMeshList here, while OnEnable registers
    // only static ones.
    if ( isDynamic )
      dynamicMeshList.Add( this );
  }

  void Start()
  {
    // Only do this once, don't pollute split meshes with duplicate effort
    if ( splitMesh == null )
    {
      // An uncut mesh is its own root, and its visual caches are filled now rather than on first
      // use by a split.
      rootSplittableMesh = this;
      if ( !ignoreVisuals )
      {
        CreateVertexCache();
        CreateTriangleCache();
        GetUVs();
        GetColors();
        if ( meshFilter.sharedMesh.subMeshCount > 1 )
          sharedMaterials = meshRenderer.sharedMaterials;
      }
    }
  }

  /// <summary>
  /// Drops the cached vertex, triangle, UV, color and physics data, so each getter rebuilds it from
  /// the adapter, mesh or colliders on its next call.
  /// </summary>
  private void ClearCaches()
  {
    vertCache = null;
    triCache = null;
    cachedUVs = null;
    cachedColors = null;
    physicsCache = null;
  }

	//=========================================================================
	// Caches
	//=========================================================================

  FastValueList<Vector3> vertCache;
	/// <summary>
	/// A MeshBuilder takes precedence. Otherwise the cache is built on first use and is still null
	/// if building failed.
	/// </summary>
	public FastValueList<Vector3> GetCachedVertices()
  {
    if ( meshBuilder != null )
      return meshBuilder.vertices;

    if ( vertCache == null )
      CreateVertexCache();
		return vertCache;
	}
  /// <summary>
  /// Prefers the adapter's vertices over the mesh's. With neither, it logs an error and disables
  /// the component, leaving vertCache null.
  /// </summary>
  void CreateVertexCache()
  {
    if ( meshAdapter != null )
    {
      var verts = meshAdapter.Vertices;
      if ( verts == null )
      {
        Debug.LogError( "Null vertices when trying to build geometry cache. " + name, this );
        enabled = false;
        return;
      }
      vertCache = new FastValueList<Vector3>( ref verts );
    }
    else if ( meshFilter.sharedMesh != null )
		  vertCache = new FastValueList<Vector3>( meshFilter.sharedMesh.vertices );
    else
    {
      Debug.LogError( "Cannot create vertex cache - SplittableMesh seems to have no mesh! " + name, this );
      enabled = false;
    }
  }

  FastValueList<Vector2> cachedUVs;
  /// <summary>
  /// Same lookup order as the vertices: builder first, then the cache, which is filled once from
  /// the adapter or the shared mesh.
  /// </summary>
  public FastValueList<Vector2> GetUVs()
	{
    if ( meshBuilder != null )
      return meshBuilder.uvs;

    if ( cachedUVs == null )
    {
      if ( meshAdapter != null )
      {
        var uvs = meshAdapter.UVs;
        cachedUVs = new FastValueList<Vector2>( ref uvs );
      }
      else
			  cachedUVs = new FastValueList<Vector2>( meshFilter.sharedMesh.uv );
    }
		return cachedUVs;
	}

  FastValueList<Vector2> cachedUV2;
	public FastValueList<Vector2> GetUV2()
	{
    // Returns null unless SetUV2 was called on the root, so pieces of a mesh without second UVs
    // skip that channel.
    if ( !rootSplittableMesh.hasUV2 )
      return null;

    if ( meshBuilder != null )
      return meshBuilder.uv2;
    
    if ( cachedUV2 == null )
    {
			cachedUV2 = new FastValueList<Vector2>( meshFilter.sharedMesh.uv2 );
		}
		return cachedUV2;
	}

  /// <summary>
  /// Stores the list as the cache and writes its backing array into the shared mesh, which every
  /// renderer using that mesh then sees.
  /// </summary>
  public void SetUV2( FastValueList< Vector2 > uv2list )
	{
    hasUV2 = true;
		cachedUV2 = uv2list;
		meshFilter.sharedMesh.uv2 = uv2list.array;
	}

  FastValueList<Color32> cachedColors;
	public FastValueList<Color32> GetColors()
	{
    if ( meshBuilder != null )
      return meshBuilder.colors;

    if ( cachedColors == null )
    {
      if ( meshAdapter != null )
      {
        var colors = meshAdapter.Colors;
        cachedColors = new FastValueList<Color32>( ref colors );
      }
      else
			  cachedColors = new FastValueList<Color32>( meshFilter.sharedMesh.colors32 );
    }
		return cachedColors;
	}

  FastList< FastValueList<int> > triCache;
  /// <summary>
  /// With a MeshBuilder, the builder's single index list is returned for any submesh. Otherwise a
  /// missing or too short cache is rebuilt for all submeshes, and submesh must still be below the
  /// mesh's subMeshCount or the lookup throws.
  /// </summary>
  public FastValueList<int> GetCachedTriangles( int submesh )
	{
    if ( meshBuilder != null )
      return meshBuilder.indices;

    if ( triCache == null || triCache.Count <= submesh )
      CreateTriangleCache();
		return triCache[submesh];
	}
  /// <summary>
  /// Builds one index list per submesh, from the adapter when present and otherwise from the shared
  /// mesh, so the cache length equals subMeshCount.
  /// </summary>
  void CreateTriangleCache()
  {
    var mesh = meshFilter.sharedMesh;
    triCache = new FastList< FastValueList<int> >( mesh.subMeshCount );
    for ( int i = 0; i < mesh.subMeshCount; i++ )
    {
      if ( meshAdapter != null )
      {
        var tris = meshAdapter.GetIndices( i );
        triCache.Add( new FastValueList< int >( ref tris ) );
      }
      else
        triCache.Add( new FastValueList< int >( mesh.GetTriangles( i ) ) );
    }
  }

  List<List<Vector2>> physicsCache;
  /// <summary>
  /// Local-space collider points, rebuilt from the colliders after ClearCaches; index must be below
  /// the collider count.
  /// </summary>
  public List<Vector2> GetPhysics( int index )
  {
    if ( physicsCache == null )
      CreatePhysicsCache();
    return physicsCache[ index ];
  }
  public Vector2[] GetPhysicsArrayTEMP( int index )
  {
    return ArrayConversionUtil.ListToArrayTEMP( GetPhysics( index ) );
  }
  /// <summary>
  /// Reads the collider's current points directly, bypassing physicsCache.
  /// </summary>
  public Vector2[] GetPhysicsRaw( int index )
  {
    return edgePhysicsList[ index ].points;
  }
  public EdgeCollider2D GetCollider( int index )
  {
    return edgePhysicsList[ index ];
  }
  /// <summary>
  /// Copies the points of every collider, enabled or not, into a separate list, so each cache index
  /// matches its collider index.
  /// </summary>
  void CreatePhysicsCache()
  {
    physicsCache = new List<List<Vector2>>( edgePhysicsList.Count );
    for ( int i = 0; i < edgePhysicsList.Count; i++ )
      physicsCache.Add( new List<Vector2>( edgePhysicsList[ i ].points ) );
  }
  // Add-on function for freshly cut SplitMeshes
  public void SetPhysics( int index, FastValueList< Vector2 > points )
  {
    EdgeCollider2D col;
    // An index at or beyond the cache length adds one new collider and one cache entry at the end
    // of both lists; a lower index overwrites that slot in place.
    if ( index >= physicsCache.Count )
    {
      col = gameObject.AddComponent< EdgeCollider2D >();
      edgePhysicsList.Add( col );
      physicsCache.Add( new List<Vector2>( points ) );
    }
    else
    {
      col = edgePhysicsList[ index ];
      physicsCache[ index ].Clear();
      physicsCache[ index ].AddRange( points );
    }
    // Raises the active count to cover this slot, e.g. writing index 2 with usedPhysics 1 makes it
    // 3; a lower index leaves the count unchanged.
    if ( index >= usedPhysics )
      usedPhysics = index + 1;
    col.points = ArrayConversionUtil.FastListToArrayTEMP( points );
    col.enabled = true;
  }
  /// <summary>
  /// Disables the active colliders but keeps them and their cached points, so later SetPhysics
  /// calls reuse them from index 0.
  /// </summary>
  public void ClearPhysics()
  {
    for ( int i = 0; i < usedPhysics; i++ )
      edgePhysicsList[ i ].enabled = false;
    usedPhysics = 0;
  }

	public int NumPhysics
	{
		get { return edgePhysicsList.Count; }
	}
	public int NumActivePhysics
	{
		get { return usedPhysics; }
	}

	//=========================================================================
	//=========================================================================



	//=========================================================================
	// Component Management
	//=========================================================================
  
  public bool IsDynamic // Never fully static - unsplit is considered static behavior
  {
    get { return isDynamic; }
    set
    {
      // A change goes through MarkDynamic, with dynamic bounds set to match the new state.
      if ( isDynamic != value )
        MarkDynamic( value, value );
    }
  }

  /// <summary>
  /// dynamicBounds is applied on every call, even when val equals the current state, and turning it
  /// on discards the convex hull.
  /// </summary>
  public void MarkDynamic( bool val, bool dynamicBounds = false )
  {
    dynamicBoundingCircle = dynamicBounds;
    if ( dynamicBoundingCircle )
      convexHull = null;

    if ( isDynamic != val )
    {
      // Becoming dynamic removes the mesh from the split manager's data and from the static list
      // before adding it to the dynamic list.
      if ( val )
      {
        GameController.instance.splitManager.RemoveMeshFromData( this );
        if ( meshList.Contains( this ) )
          meshList.Remove( this );
        if ( !dynamicMeshList.Contains( this ) )
          dynamicMeshList.Add( this );
        isDynamic = true;
      }
      else
      {
        // Going static re-registers the mesh only while it is enabled, since OnEnable adds it
        // otherwise. It then drops the mesh's reserved pool objects and dynamic-splitter state and
        // resplits it as a static mesh.
        if ( !meshList.Contains( this ) && enabled )
          meshList.Add( this );
        if ( dynamicMeshList.Contains( this ) )
          dynamicMeshList.Remove( this );
        isDynamic = false;
        GameController.instance.splitManager.splitter.cutter.reservationManager.ClearReservedPoolObjects( this );
        GameController.instance.splitManager.dynamicSplitter.RemoveDynamicMesh( this );
        GameController.instance.splitManager.dynamicSplitter.ResplitStaticMesh( this );
      }
    }
  }
	
	/// <summary>
	/// Collects the sibling components, taking as the adapter any component that implements
	/// ISplittableMeshAdapter. With ignorePhysics the collider list stays empty, so hasPhysics is
	/// false; otherwise usedPhysics starts as the number of colliders currently enabled.
	/// </summary>
	void SetReferences()
	{
		meshFilter = GetComponent< MeshFilter >();
		meshRenderer = GetComponent< MeshRenderer >();
		xform = GetComponent< Transform >();
    splitMesh = GetComponent< SplitMesh >();
    meshAdapter = GetComponent( typeof( ISplittableMeshAdapter ) ) as ISplittableMeshAdapter;

		edgePhysicsList.Clear();
		if ( !ignorePhysics )
		{
			GetComponents< EdgeCollider2D >( edgePhysicsList );
		}
		hasPhysics = edgePhysicsList.Count > 0;
		usedPhysics = 0;
		for ( int i = 0; i < edgePhysicsList.Count; i++ )
		{
			if ( edgePhysicsList[ i ].enabled )
			{
				usedPhysics++;
			}
		}
	}
	void EditorEnsureReferences()
	{
	}

	//=========================================================================
	//=========================================================================

	void OnEnable()
  {
    // The renderer is shown only when IsVisible is set and visuals aren't ignored, and only the
    // active colliders are re-enabled.
    meshRenderer.enabled = _isVisible && !ignoreVisuals;

  	if ( hasPhysics )
			for ( int i = 0; i < NumActivePhysics; i++ )
				edgePhysicsList[ i ].enabled = true;
    // Static meshes register for splitting, while dynamic ones stay out of meshList.
    if ( !isDynamic )
      meshList.Add( this );
  }
  void OnDisable()
  {
    // Mirrors OnEnable: it hides the renderer, disables the active colliders and unregisters a
    // static mesh.
    meshRenderer.enabled = false;

  	if ( hasPhysics )
			for ( int i = 0; i < NumActivePhysics; i++ )
				edgePhysicsList[ i ].enabled = false;

    if ( !isDynamic )
      meshList.Remove( this );
  }

	//=========================================================================
	// Bounding Circle Methods
	//=========================================================================

	// Generate a bounding circle from the most extreme points of physics and mesh verts. Super cheap and inexpensive.
	// Bounding circles CANNOT be generated for volatile objects, because physics verts can vary. 
	public void GenerateBoundingCircle()
	{
		// Without a shared mesh, the previous circle is kept.
		if ( meshFilter.sharedMesh == null )
			return;
		
    Vector3 center, extents;
		float minX = 0, minY = 0, maxX = 0, maxY = 0;

    // All values are in local space, because mesh bounds and collider points both are, so the
    // circle is local too.
    if ( !ignoreVisuals )
    {
      var meshBounds = meshFilter.sharedMesh.bounds;
      center = meshBounds.center;
      extents = meshBounds.extents;
      minX = center.x - extents.x;
      minY = center.y - extents.y;
      maxX = center.x + extents.x;
      maxY = center.y + extents.y;
    }

		if ( usedPhysics > 0 )
		{
			// Start from first point to avoid missing bounds for negative verts
      if ( ignoreVisuals )
      {
				// With visuals ignored, the first point of the first collider seeds the range;
				// with no mesh box and no points at all, min and max stay 0 and the radius comes
				// out 0.
				var points = GetPhysics( 0 );
        if ( points != null && points.Count > 0 )
				{
          center = points[ 0 ];
					minX = maxX = center.x;
					minY = maxY = center.y;
				}
			}

			// Each point of each active collider then widens the range.
			for ( int i = 0; i < usedPhysics; i++ )
			{
				var points = GetPhysics( i );
				for ( int j = 0; j < points.Count; j++ )
				{
					var localVert = points[ j ];

					float x = localVert.x, y = localVert.y;
					if ( x < minX )
						minX = x;
					else if ( x > maxX )
						maxX = x;
					if ( y < minY )
						minY = y;
					else if ( y > maxY )
						maxY = y;
				}
			}
		}

		// The center is the box midpoint and the radius is half its diagonal, e.g. x from -2 to 2
		// and y from -1 to 1 give center (0, 0) and radius sqrt(16 + 4) / 2 ≈ 2.24.
		boundingCircleCenter = new Vector2( ( minX + maxX ) * 0.5f, ( minY + maxY ) * 0.5f );
		boundingCircleRadius = new Vector2( maxX - minX, maxY - minY ).magnitude * 0.5f;
	}

  // Compute the convex hull from mesh vertices and physics points, discharge all intermediate memory
  public void GenerateConvexHull()
  {
    EditorEnsureReferences();

    // Try to snag an existing, set dataset from SplittableMeshBoundsData
    var boundsData = GetComponent< SplittableMeshBoundsData >();
    // A baked hull from SplittableMeshBoundsData is copied and is used instead of computing one.
    if ( boundsData != null && boundsData.convexHull != null )
    {
      convexHull = new List< Vector2 >();
      convexHull.AddRange( boundsData.convexHull.points );
      return;
    }

    // No dataset present, generate from scratch
    if ( meshFilter.sharedMesh != null )
    {
      // An existing hull list is cleared and reused rather than replaced.
      if ( convexHull == null )
        convexHull = new List< Vector2 >();
      else
        convexHull.Clear();

      List< Vector2 > verts = null;
      // Points of the active colliders are fed in alongside the mesh; with no active colliders,
      // verts stays null.
      if ( usedPhysics > 0 )
      {
        verts = new List< Vector2 >();
        for ( int i = 0; i < usedPhysics; i++ )
        {
          var pts = edgePhysicsList[ i ].points;
          for ( int j = 0; j < pts.Length; j++ )
            verts.Add( pts[ j ] );
        }
      }

      ConvexHullGenerator.Compute( meshFilter.sharedMesh, verts, convexHull );
    }
  }

  /// <summary>
  /// Builds the hull first, then the circle; the circle doesn't read the hull.
  /// </summary>
  public void GenerateData()
  {
    GenerateConvexHull();
    GenerateBoundingCircle();
  }

	[ContextMenu( "Force Rebuild" )]
  public void ForceRebuild()
  {
    EditorEnsureReferences();
    // Caches are emptied first, so the rebuild reads the current mesh and colliders.
    ClearCaches();
    GenerateData();
  }

	[ContextMenu( "Debug Info" )]
  public void DebugInfo()
  {
    Debug.Log( "Bounding circle radius: " + boundingCircleRadius );
    Debug.Log( "Convex hull: " + ( convexHull != null ? convexHull.Count + " points" : "null" ) );
    Debug.Log( "Render Sorting Layer: " + meshRenderer.sortingLayerName + "(" + meshRenderer.sortingLayerID + ")" );
    Debug.Log( "Render Sort Order: " + meshRenderer.sortingOrder );
    Debug.Log( "Render Bounds: " + meshRenderer.bounds );
    Debug.Log( "Mesh Bounds: " + meshFilter.sharedMesh.bounds );
    Debug.Log( "Cached Vertices: " + ( vertCache == null ? "N/A" : "" + vertCache.Count ) );
    // Reports the index count of the first submesh only.
    Debug.Log( "Cached Triangles: " + ( triCache == null ? "N/A" : "" + triCache[0].Count ) );
    Debug.Log( "Mesh Vertices: " + meshFilter.sharedMesh.vertices.Length );
    Debug.Log( "Num Submeshes: " + meshFilter.sharedMesh.subMeshCount );
    for ( int i = 0; i < meshFilter.sharedMesh.subMeshCount; i++ )
      Debug.Log( "Mesh Triangles(" + i + "): " + meshFilter.sharedMesh.GetIndices( i ).Length );
    Debug.Log( "Mesh UV0 Count: " + meshFilter.sharedMesh.uv.Length );
    Debug.Log( "Mesh UV1 Count: " + meshFilter.sharedMesh.uv2.Length );
    Debug.Log( "Mesh UV2 Count: " + meshFilter.sharedMesh.uv3.Length );
    Debug.Log( "Mesh UV3 Count: " + meshFilter.sharedMesh.uv4.Length );
    Debug.Log( "Mesh Colors Count: " + meshFilter.sharedMesh.colors.Length );
    Debug.Log( "Mesh Colors32 Count: " + meshFilter.sharedMesh.colors32.Length );
    Debug.Log( "Mesh Normals Count: " + meshFilter.sharedMesh.normals.Length );
    Debug.Log( "Mesh Tangents Count: " + meshFilter.sharedMesh.tangents.Length );
    Debug.Log( "Mesh Data Adapter: " + meshAdapter );
    if ( children != null )
    {
      Debug.Log( "Children Count: " + children.length );
      for ( int i = 0; i < children.length; i++ )
        Debug.Log( "Child " + i + ": " + ( children[ i ] != null ? children[i].name : "null" ), children[ i ] );
    }
  }

	[ContextMenu( "Debug Bounding Circle" )]
  public void DebugDrawCircle()
  {
    // Only the center is transformed to world space; the radius is drawn unscaled.
    DebugUtil.DebugDrawCircle( transform.TransformPoint( boundingCircleCenter ), boundingCircleRadius, Color.red );
  }

	[ContextMenu( "Debug Convex Hull" )]
  public void DebugDrawHull()
  {
    if ( convexHull == null )
    {
      Debug.Log( "Null hull!" );
      return;
    }

    DebugUtil.DebugDrawLineList( convexHull, transform );
  }

  [ContextMenu( "Debug Print Polygon Area" )]
  public void DebugPrintPolyArea()
  {
    EditorEnsureReferences();
    // Area of the first collider's points only.
    if ( usedPhysics > 0 )
		  Debug.Log( "Polygon Area: " + Util.GetPolygonArea( new FastValueList<Vector2>( GetPhysics( 0 ) ) ) );
  }

	//=========================================================================
	//=========================================================================

	[ContextMenu( "Force Dynamic Resplit" )]
  void ForceDynamicResplit()
  {
    // Takes the current position as the unsplit one before resplitting.
    unsplitPosition = xform.position;
    DynamicResplit();
  }

  [ContextMenu( "Reset to unfolded position" )]
  void ResetToUnsplitPosition()
  {
    // Moves the object back without resplitting.
    xform.position = unsplitPosition;
  }

  // Debug draw bounds don't update since the bug fix, so bust through that cache!
  [ContextMenu( "Bounds hack." )]
  void BoundsHack()
  {
    EditorEnsureReferences();
    // Writes a box 999 units wide, centered on the world position, into the shared mesh's bounds.
    meshFilter.sharedMesh.bounds = new Bounds( xform.position, new Vector3( 999, 999, 999 ) );
  }

  public void DynamicResplit()
  {
    GameController.instance.splitManager.dynamicSplitter.ResplitStaticMesh( this );
  }

  bool _isVisible = true;
  public bool IsVisible
  {
    get { return _isVisible; }
    set
    {
      // Work runs only on an actual change, so a repeated hide can't overwrite the saved layer
      // with the invisible one.
      if ( _isVisible != value )
      {
        if ( !value )
        {
          _oldLayer = gameObject.layer;
          // Hidden meshes move to the invisible layer and get their earlier layer back when shown
          // again.
          gameObject.layer = Layers.INVISIBLE_INT;
        }
        else
        {
          gameObject.layer = _oldLayer;
        }
        // Showing again restores the renderer to the component's enabled state, so a disabled mesh
        // stays hidden.
        if ( meshRenderer != null )
        {
          if ( !value )
            meshRenderer.enabled = false;
          else
            meshRenderer.enabled = enabled;
        }
        // Cut pieces follow their parent's visibility, recursively through their own children.
        for ( int i = 0; i < children.length; i++ )
          children[ i ].splittableMesh.IsVisible = value;
      }
      _isVisible = value;
    }
  }

  /// <summary>
  /// Layer saved by the last hide; it is meaningful only while the mesh is hidden.
  /// </summary>
  int _oldLayer;
}
