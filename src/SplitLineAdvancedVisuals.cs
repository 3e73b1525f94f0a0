using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws & manages line data for splitters.
/// 
/// Render a solid line by intersecting this object with physics colliders.
///         
/// Fill in extra required details that SplitLine.cs does/can not expose (like the underline color)
/// Forward animation triggers to the underlying LineDrawer.cs instance.
/// 
/// </summary>
public class SplitLineAdvancedVisuals : MonoBehaviour {

    #region Inspector Parameters
    /// <summary>
    /// Mesh filter that displays the left side solid line.
    /// </summary>
    public MeshFilter leftSolidLine;
    /// <summary>
    /// Mesh filter that displays the right side solid line.
    /// </summary>
    public MeshFilter rightSolidLine;

    /// <summary>
    /// Which layers to check for the purposes of the intersectionVisualizer.  
    /// Mostly used to separate the player's spells from terrain so player spells
    /// don't intersect with objects drawn with player spells.
    /// </summary>
    public LayerMask layerMask;

    /// <summary>
    /// Width to use for both the solid lines and the underline;  
    /// Thickness of the line in Unity scale.
    /// </summary>
    public float lineWidth = 0.1f;

    /// <summary>
    /// Width to use for the wispy end of the solid lines.
    /// </summary>
    public float lineCapWidth = 0.1f;

    /// <summary>
    /// Distance to fade out the stuff.
    /// </summary>
    public float endCapFadeLength = 0.3f;

    /// <summary>
    /// Width to use for the underline.
    /// </summary>
    public float underlineWidth = 0.1f;

    /// <summary>
    /// a scaler to apply to how often the uv rect tiles per unit Unity space.  Mostly useful
    /// for background splines which want larger tiling.  
    /// 
    /// 1f will match the pixels per unit (32 for most spells).
    /// </summary>
    public float uvScaler = 1f;

    public float UVScrollSpeed{
        get {
            return uvScrollSpeed; 
        }
        set {
            uvScrollSpeed = value;
        }
    }

    public float UVScaler{
        get {
            return uvScaler;
        }
        set {
            uvScaler = value;
        }
    }

    /// <summary>
    /// Speed at which the UV offset scrolls the line textures.
    /// </summary>
    public float uvScrollSpeed = 1f;

    /// <summary>
    /// Should the solid line meshes be detached from their parent on init?
    /// </summary>
    public bool reparentOnInit = true;

    public bool showSolids = true;
    /// <summary>
    /// Should this drawn mesh fade out at the ends?
    /// </summary>
    public bool useFadeCaps = false;
    public bool useUnderline = false;

    /// <summary>
    /// If the mesh is not parented by another object, what render layer should it go on?
    /// </summary>
    public int renderLayer = 1;

    /// <summary>
    /// Uvrect on the uvSheet texture to use for the dots.
    /// </summary>
    public UVRect dotUVRect;

    /// <summary>
    /// Uvrect on the uvSheet texture to use for the line.
    /// </summary>
    public UVRect lineUVRect;

    /// <summary>
    /// What color the solid parts should be drawn as.
    /// </summary>
    public Color32 solidColor = (Color32)Color.white;

    /// <summary>
    /// What color the underlying dots should be drawn as.
    /// </summary>
    [Tooltip("Color of the non-solid line that runs underneath")]
    public Color underlineColor;
    #endregion

    /// <summary>
    /// Drawer instance to generate the triangles using resizeable databuffers.
    /// </summary>
    public LineDrawer lineDrawer;

    /// <summary>
    /// Caching of the last frame's state so we can update our offset correctly when shifting lines
    /// </summary>
    Vector2 lastStart, lastEnd;

    /// <summary>
    /// running counter of how far the internal UVRect should be offset
    /// </summary>
    [InspectorReadOnly]
    public float uvExtraOffset;

    /// <summary>
    /// record time of last fade-out motion so we can pipe it into UV offset 
    /// </summary>
    float uvOffsetTime;

    public struct IntersectionEvent{
      public Vector2 point;
      public bool entered;
      public IntersectionEvent(Vector2 point, bool entered){
        this.point = point;
        this.entered = entered;
      }
    }

    #region ScratchData
    /// <summary>
    /// allocated worklist of solid spell pair to avoid constant allocs.
    /// </summary>
    static List<LineSegment> solidLineWorkList = new List<LineSegment>(16);
    /// <summary>
    /// results array to avoid allocing one to send the physics call results.
    /// </summary>
    static RaycastHit2D[] results = new RaycastHit2D[32];
    /// <summary>
    /// list of intersections on a given collider we process in a raycast,
    /// allocated here to avoid constantly creating new ones.
    /// </summary>
    static List<Vector2> intersectionList= new List<Vector2>(16);
    /// <summary>
    /// Same as the above, just used for sorting the global list of intersection events
    /// </summary>
    static List<IntersectionEvent> intersectionEventList = new List<IntersectionEvent>(16);

    /// <summary>
    /// sort origin for comparisons.  Static so we can use with lambdas :( (no closure support)
    /// </summary>
    static Vector2 sortOrigin;

    /// <summary>
    /// comparison function for vector2 sorting. 
    /// Uses the sortOriginVariable
    /// </summary>
    /// <param name="a">lefthand side of the comparison</param>
    /// <param name="b">righthand side of the comparison</param>
    static int IntersectionDistanceSorter(Vector2 a,Vector2 b){
      // Compares squared distances from sortOrigin, which gives the same order as real distances
      // without a square root.
      float value = Vector2.SqrMagnitude(a - sortOrigin)-Vector2.SqrMagnitude(b - sortOrigin);
      return (value<0f) ? -1 : ((value>0f)? 1 : 0);
    }

    static int IntersectionEventSorter(IntersectionEvent a,IntersectionEvent b){
      float value = Vector2.SqrMagnitude(a.point - sortOrigin)-Vector2.SqrMagnitude(b.point - sortOrigin);
      return (value<0f) ? -1 : ((value>0f)? 1 : 0);
    }

    #endregion

    #region Intialization & Reinitialization
    /// <summary>
    /// Prepare the solid line mesh to receive a mesh.
    /// </summary>
    void SetupSolidLine(MeshFilter meshFilter, Vector3 position){
      if( meshFilter == null)
        return;
      Transform t = meshFilter.transform;

      var meshRenderer = meshFilter.GetComponent<MeshRenderer> ();
      meshRenderer.sortingOrder = renderLayer;

      t.gameObject.SetActive(true);
      // Detaches from the parent so the mesh is not moved by the parent's transform.
      if(reparentOnInit)
        t.parent = null;
      t.localRotation = Quaternion.identity;
      t.position = position;
      // Setting localPosition after position overrides it; the mesh ends up at its parent's
      // origin, or at world origin once detached.
      t.localPosition = Vector3.zero;
      // Both solid line filters share the one mesh built by lineDrawer.
      meshFilter.sharedMesh = lineDrawer.Mesh;
      SplittableMesh splittableMesh = meshFilter.GetComponent<SplittableMesh>();
    }

    /// <summary>
    /// Initialize a split line with the given start and end points, and position the SplittableMeshes.
    /// </summary>
    /// <param name="splitData"></param>
    public void InitDouble(SplitData splitData){
      GenerateGeometry(splitData.splitLine.start,splitData.splitLine.end);
      SetupSolidLine(leftSolidLine, splitData.center);
      SetupSolidLine(rightSolidLine, splitData.center);

      // The lists are only filled when a right-side mesh exists.
      if(rightSolidLine!=null){
        splitData.leftList.Add(leftSolidLine.GetComponent<SplittableMesh>());
        splitData.rightList.Add(rightSolidLine.GetComponent<SplittableMesh>());
      }
    }

    /// <summary>
    /// Initialize a non-splitting line that just stays put.
    /// </summary>
    /// <param name="start">position for start of spell</param>
    /// <param name="end">position for end of spell</param>
    public void InitSingle(Vector2 start,Vector2 end){
      // Seeds the last points with the new ones so the first UpdateSingle sees no length change
      // and leaves the UV offset as is.
      lastEnd = end;
      lastStart=start;
      UpdateSingle(start,end);
      Vector2 center = (start+end)*0.5f;
      SetupSolidLine(leftSolidLine, center);
      SetupSolidLine(rightSolidLine, center);
    }

    /// <summary>
    /// Update start and end points for the duration of this spell.
    /// </summary>
    /// <param name="start">new spell start point</param>
    /// <param name="end">new spell end point</param>
    public void UpdateSingle(Vector2 start,Vector2 end){
      // Shifts the UV offset by the change in length times uvScaler so the texture stays put as
      // the line grows; if it grows from 2 to 3 with uvScaler 1, the offset drops by 1.
      uvExtraOffset-=((end-start).magnitude-(lastEnd-lastStart).magnitude)*uvScaler;
      GenerateGeometry(start,end);
      lastStart = start;
      lastEnd = end;
    }
    #endregion

    #region Deinitialization & Lifetime Helpers
    /// <summary>
    /// Fade out the dots and lines.
    /// </summary>
    /// <param name="duration">fade over this many seconds</param>
    public void FadeOut(float duration=1f){
      // Tweens the drawer's MaxAlpha down to 0 over the duration, and it keeps going while the
      // game is paused.
      Go.to(lineDrawer,duration,new GoTweenConfig().floatProp("MaxAlpha",0f).setEaseType(GoEaseType.Linear).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    /// <summary>
    /// Halt the UV scroll animation and shut down both renderers.
    /// </summary>
    public void Destroy(){
      // Kills any running fade and puts alpha back to 1, so the drawer is ready to be shown again.
      Go.killAllTweensWithTarget(lineDrawer);
      lineDrawer.MaxAlpha=1f;
      leftSolidLine.gameObject.SetActive(false);
      if(rightSolidLine!=null){
        rightSolidLine.gameObject.SetActive(false);
      }
    }
    #endregion

    #region Geometry Generation
    /// <summary>
    /// Global accessor for the lineDrawer UV offset so we can
    /// snoop in on it to track UV state when doing spell-buildup,
    /// where we want to use the uv scrolling to indicate temporary
    /// spell state.
    /// </summary>
    public float UVOffset{
      get{
        return uvOffsetTime+uvExtraOffset;
      }
    }

    /// <summary>
    /// Update the internal mesh and the constituent solid line meshes.
    /// </summary>
    /// <param name="start">new start point for the spell</param>
    /// <param name="end">new end point for the spell</param>
    void GenerateGeometry(Vector2 start,Vector2 end){
      // nuke the old worklist so we have a fresh generation every update,
      // and not a progression from where we left off.
      solidLineWorkList.Clear();
      // With showSolids off, the work list stays empty and no solid segments are drawn.
      if(showSolids){
        CalculateSolidLineData(start,end,solidLineWorkList);
      }

      // if this is the first time we use the underlying tri generator, create it.
      if(lineDrawer==null){
        lineDrawer = new LineDrawer(null);
      }

      lineDrawer.uvScaler = uvScaler;

      // increment our uv offset time so the uv's scroll if we set it to.
      uvOffsetTime+=Time.deltaTime*uvScrollSpeed;

      // clear out to remove old state.
      lineDrawer.Begin();

      // generate the dots if we use them.
      if(useUnderline){
        // Start and end are passed in reverse order here.
        DrawUnderline(end,start);
      }
      // generate the solid regions
      DrawSolidLineGeometry(solidLineWorkList,end,useFadeCaps);

      // send it on in!
      lineDrawer.Finish();
    }

    /// <summary>
    /// Generate geometry for the straight line underline for use with the dotted
    /// line style.
    /// </summary>
    /// <param name="start">start point for the line in Unity world space</param>
    /// <param name="end">end point for the line in Unity world space</param>
    void DrawUnderline(Vector2 start, Vector2 end){
      lineDrawer.fillUVrect = dotUVRect;
      lineDrawer.width = underlineWidth;
      lineDrawer.color = (Color32)underlineColor;
      lineDrawer.uvStart = UVOffset;
      lineDrawer.StartNewLine(start);
      lineDrawer.AddPoint(end);
    }

    /// <summary>
    /// Generate geometry for the solid regions of a given construction.
    /// </summary>
    /// <param name="solidLines">segments to fill</param>
    /// <param name="lineOrigin">point of origin of the line, so we can generate the correct UV</param>
    void DrawSolidLineGeometry(List<LineSegment> solidLines, Vector2 lineOrigin, bool fadeCaps=true){
      lineDrawer.fillUVrect = lineUVRect;
      var len = solidLines.Count;
      for(var i = 0; i<len; i++){
        LineSegment segment = solidLines[i];
        Vector2 start = segment.start;
        Vector2 end = segment.end;
        if(fadeCaps){
          // 1) calculate direction
          Vector2 dir = (end-start).normalized;
          // 2) calculate fading extremes
          Vector2 a = start-dir*endCapFadeLength;
          // Adds fading tails of endCapFadeLength beyond each end, then pulls the solid core in by
          // half that length; with length 0.3 the fade runs from 0.3 outside to 0.15 inside each
          // end.
          Vector2 d = end+dir*endCapFadeLength;
          // 3) shorten the centerline proper
          start=start+dir*(endCapFadeLength*0.5f);
          end=end-dir*(endCapFadeLength*0.5f);

          var colorZero = new Color32(solidColor.r,solidColor.g,solidColor.b,0);
          lineDrawer.width = lineCapWidth;
          lineDrawer.color = colorZero;
          // UV starts at the distance from lineOrigin, so cut pieces keep the texture lined up
          // with the unbroken line.
          lineDrawer.uvStart = Vector2.Distance(a,lineOrigin)*uvScaler+UVOffset;
          lineDrawer.StartNewLine(a);
          lineDrawer.AddPoint(start,solidColor,lineWidth);
          lineDrawer.AddPoint(end,solidColor,lineWidth);
          lineDrawer.AddPoint(d,colorZero,lineCapWidth);

        }else{
          lineDrawer.width = lineWidth;
          lineDrawer.color = solidColor;
          lineDrawer.uvStart = Vector2.Distance(start,lineOrigin)*uvScaler+UVOffset;
          lineDrawer.StartNewLine(start);
          lineDrawer.AddPoint(end,solidColor,lineWidth);
        }
      }
    }

    /// <summary>
    /// Calculate the actual solid regions not blocked by any collision.  Iterates through all
    /// enemies it could possibly intersect, and accumulates their intersections into a master
    /// list, establishes which ones are entry vs exit points, and then calculates the combined
    /// steps.
    /// </summary>
    /// <param name="start">start point in world space</param>
    /// <param name="end">end point in world space</param>
    /// <param name="outputList">(optional) list to output data into, to avoid alloc</param>
    /// <returns>The list of line segments that resulted from the calculation.</returns>
    public List<LineSegment> CalculateSolidLineData(Vector2 start, Vector2 end, List<LineSegment> outputList=null){
      // use an existing list if we specified one, otherwise allocate a new one.
      if(outputList==null){
        outputList = new List<LineSegment>();
      }

      int mask = layerMask;

      // At most results.Length (32) hits are returned; extra colliders along the line are ignored.
      int count = Physics2D.LinecastNonAlloc(start,end,results,mask);
      Vector2 hit = Vector2.zero;

      intersectionEventList.Clear();
      List<IntersectionEvent> intersections = intersectionEventList;

      // Every intersection in this call is sorted by distance from the line start.
      sortOrigin = start;
      //for every object we hit an edgeCollider ont he right layer on, 
      for(var i = 0; i<count; i++){
        RaycastHit2D result = results[i];
        Collider2D col = result.collider;
        EdgeCollider2D collider = col as EdgeCollider2D;
        // Only edge colliders can be cut; any other hit is logged and skipped.
        if(collider == null){
          Debug.LogError("oh shit, we hit a collider that wasn't an edgeCollider. bail out.");
          continue;
        }
        Transform colliderTransform = result.transform;
        IList<Vector2> points = collider.points;
        // Works in the collider's local space so its point list can be used as is.
        Vector2 localStart = colliderTransform.InverseTransformPoint(start);
        Vector2 localEnd = colliderTransform.InverseTransformPoint(end);
        Vector2 localHit = Vector2.zero;
        intersectionList.Clear();
        List<Vector2> localIntersections = intersectionList;
        Vector2 previous = points[0];
        for(var i2 = 1; i2<points.Count; i2++){
          var current = points[i2];
          if(Util.IntersectLineSegmentsV2(previous,current,localStart,localEnd,ref localHit)){
            localIntersections.Add(localHit);
          }
          previous = current;
        }
        // After sorting, each collider's crossings alternate, so even indexes count as entries and
        // odd ones as exits.
        sortOrigin = localStart;
        localIntersections.Sort(IntersectionDistanceSorter);
        // if we found a odd number of points, something is off, spit out an error 
        // because we may have messed up the sorting.
        if(localIntersections.Count%2 == 1){
          Debug.LogError("Odd number of intersection points while cutting physics ("+localIntersections.Count+")...  something must not be solid!",result.collider);
          continue;
        }
        for(var i3 = 0; i3<localIntersections.Count; i3++){
          bool isEntry = (i3%2==0);
          intersections.Add(new IntersectionEvent(colliderTransform.TransformPoint(localIntersections[i3]),isEntry));
        }
      }
      // Merges all colliders' events into one list ordered along the line.
      sortOrigin = start;
      intersections.Sort(IntersectionEventSorter);
      // scan through and count entries, convert to lines starting at 0 or n entries
      // and ending at 0

      int intersectionCount = 0;
      Vector2 lastEntry = Vector2.zero;
      // Keeps a running depth so overlapping colliders join into one segment: it starts at the
      // first entry when the depth is 0 and is output when the depth falls back to 0.
      for(var i = 0; i<intersections.Count; i++ ){
        IntersectionEvent segment = intersections[i];
        if(segment.entered){
          if(intersectionCount == 0){
            lastEntry = segment.point;
          }
          intersectionCount++;
        }else{
          intersectionCount--;
          if(intersectionCount==0){
            outputList.Add(new LineSegment(lastEntry,segment.point));
          }
        }
      }
      return outputList;
    }
    #endregion
}
