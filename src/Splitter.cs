/*
 * Performs and undoes line splits across every registered static SplittableMesh. Split takes a
 * pooled SplitData and pushes it on splitStack. It classifies each mesh against the line at that
 * mesh's depth, cuts the intersected meshes through Cutter, splits areas and ropes, and pushes the
 * two sides apart along the tangent. Unsplit pops the newest SplitData and reverses those steps in
 * opposite order, so splits are undone last-in first-out. The classifier and cutter outputs are
 * reused fields, cleared before each use.
 */
using System.Collections.Generic;
using UnityEngine;

// The controlling class for the mesh splitter system
public class Splitter : MonoBehaviour {

	public Cutter        cutter;
	public Camera        worldCamera;

  public ObjectPool    splitLineObjectPool;

  public bool ENABLE_LOG;

  public bool debugForcePhysicsOnly = false;

  /// <summary>
  /// Applied splits, newest last; PreviousSplit and Unsplit read from the end.
  /// </summary>
  public List< SplitData > splitStack = new List< SplitData >();
  public SplitData PreviousSplit
  {
    get { return splitStack.Count > 0 ? splitStack[ splitStack.Count - 1 ] : null; }
  }

  MeshClassifier.Output _classifierOutput = new MeshClassifier.Output();
  Cutter.Output _cutterOutput = new Cutter.Output();

  /// <summary>
  /// Applies a split to all registered objects along a line.
  /// start: Starting point of the split line
  /// end: Ending point of the split line
  /// </summary>
  public SplitData Split( Vector2 start, Vector2 end, bool wasFlipped = false )
  {
    // The camera position is passed to Init, and GetLineAtZ later gives the line at each mesh's
    // depth.
    var splitData = GlobalPools.splitDataPool.GetObject();
    splitData.Init( start, end, worldCamera.transform.position );
    splitData.wasFlipped = wasFlipped;

    splitStack.Add( splitData );

    //-------------------------------------------------------------------------

    _classifierOutput.Clear();
    _classifierOutput = new MeshClassifier.Output();

    // Classify every object
    GetMeshList( SplittableMesh.meshList, splitData, _classifierOutput );
    // Cut results go into splitData.cutOutput, and ApplyCuts also deactivates the parents it cuts.
    ApplyCuts( splitData, splitData.cutOutput, _classifierOutput );
    AreaManager.Instance.Split( splitData, AreaManager.Instance.areas );
    RopeCutter.CutRopes( splitData, ObjectRegistry.ropes );

    // Separation runs last so that it also moves the pieces the cuts just created.
    ApplyTangentOffset( splitData, Globals.instance.splitTangentOffset );

    return splitData;
  }

  /// <summary>
  /// Unsplits the most recent line.
  /// </summary>
  public SplitData Unsplit()
  {
    if ( ENABLE_LOG )
      Debug.Log( "UNSPLIT" );
		
    // An empty stack returns null and changes nothing.
    if ( splitStack.Count == 0 )
      return null;

    var splitData = splitStack[ splitStack.Count - 1 ];
    splitStack.RemoveAt( splitStack.Count - 1 );

    // Steps run in reverse of Split, and the offset is undone first while the left and right lists
    // still hold the pieces to move back.
    ApplyTangentOffset( splitData, -Globals.instance.splitTangentOffset );

    foreach ( var newObj in splitData.createdMeshes )
      cutter.ReturnSplitMesh( newObj );
    // Clearing children makes each parent report IsCut false before it is reactivated.
    foreach ( var removedObj in splitData.deactivatedMeshes )
      removedObj.children.Clear();

		MeshDeactivationManager.ReactivateList( splitData.deactivatedMeshes );

    AreaManager.Instance.Unsplit( splitData );
    return splitData;
  }

  public void ResetSplitStack()
  {
    splitStack.Clear();
  }

  public void ApplyTangentOffset( SplitData splitData, float amount )
  {
    // Right pieces move along the tangent and left ones against it, e.g. tangent (1, 0) with
    // amount 0.5 shifts them by +0.5 and -0.5 on x; passing the negated amount undoes the shift.
    foreach ( var obj in splitData.rightList )
      obj.xform.Translate( splitData.tangent * amount, Space.World );
    foreach ( var obj in splitData.leftList )
      obj.xform.Translate( splitData.tangent * -amount, Space.World );
  }

  public void PlaceFoldLine( SplitData splitData, bool wasFlipped )
  {
    if ( splitLineObjectPool == null )
      return;

    // Rotation about Z that lines the visual up with the split, e.g. tangent (0, 1) gives 90
    // degrees.
    float angle = Mathf.Atan2( splitData.tangent.y, splitData.tangent.x ) * Mathf.Rad2Deg;
    var objPos = (Vector3)splitData.start;
    objPos.z = Globals.instance.foldLineZ;
		var lineObj = splitLineObjectPool.GetObject( objPos, Quaternion.AngleAxis( angle, Vector3.forward ) );
    splitData.lineVisualsCenter = objPos;
    splitData.lineVisuals = lineObj.GetComponent< SplitLineVisuals >();
    splitData.lineVisuals.OnCreate( splitData, wasFlipped );
  }

  public void ApplyCuts( SplitData splitData, SplitCutOutput splitOutput, MeshClassifier.Output classifier, bool physicsOnly = false )
  {
    // The shared cutter output is cleared so results from an earlier split don't carry over.
    _cutterOutput.Clear();

    if ( ENABLE_LOG )
    {
      Debug.Log( "Splitter::ApplyCuts   " + classifier.intersectionList.Count + " items need intersecting." );
    }
    
    if ( physicsOnly )
      cutter.CutPhysicsOnly( classifier.intersectionList, splitData, false, false, _cutterOutput );
    else
			cutter.Cut( classifier.intersectionList, splitData, false, false, _cutterOutput );

    // Results are appended to the split's lists before the cut parents are deactivated.
    splitOutput.deactivatedMeshes.AddRange( _cutterOutput.splitParentObjects );
    splitOutput.createdMeshes.AddRange( _cutterOutput.newObjects );
    splitOutput.leftList.AddRange( _cutterOutput.left );
    splitOutput.rightList.AddRange( _cutterOutput.right );
    splitOutput.rejectedPhysicsAreas.AddRange( _cutterOutput.rejectedPhysicsAreas );
    splitOutput.snapPoints.AddRange( _cutterOutput.snapPoints );
		
    if ( ENABLE_LOG )
    {
      Debug.Log( "Splitter::ApplyCuts   " + splitOutput.deactivatedMeshes.Count + " items deactivated." );
    }

    MeshDeactivationManager.DeactivateList( splitOutput.deactivatedMeshes );

    // Meshes lying wholly on one side are added after the new pieces, so the tangent offset moves
    // both.
    splitOutput.leftList.AddRange( classifier.leftList );
    splitOutput.rightList.AddRange( classifier.rightList );
  }

  public static void GetMeshList( List< SplittableMesh > meshes, SplitData splitData, MeshClassifier.Output output )
  {
    // Walks the list from the end, giving each mesh the line at its own z depth.
    for ( int i = meshes.Count - 1; i >= 0; i-- )
    {
      var mesh = meshes[ i ];
      MeshClassifier.ClassifyMesh( mesh, splitData.GetLineAtZ( mesh.xform.position.z ), output );
    }
  }
  public static void GetMeshList( FastList< SplittableMesh > meshes, SplitData splitData, MeshClassifier.Output output )
  {
    for ( int i = meshes.length - 1; i >= 0; i-- )
    {
      var mesh = meshes[ i ];
      MeshClassifier.ClassifyMesh( mesh, splitData.GetLineAtZ( mesh.xform.position.z ), output );
    }
  }
}
