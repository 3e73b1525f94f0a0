/*
 * Keeps one lazily created registry of enabled areas, with water areas also in their own list, and
 * moves area sub-areas through splits. Split classifies each enabled sub-area against a
 * SplitData's line, passes crossing ones to AreaCutter through ApplyAreaCuts, and records every
 * result in that SplitData's areaOutput. It then pushes an offset onto each newly recorded side
 * piece and disables the originals that were cut. Unsplit reads the same record to undo one split,
 * and DynamicSplitArea rebuilds one area by replaying the splitter's whole stack. The classifier
 * and cutter buffers are shared and reused, so their contents last only until the next call.
 */
using UnityEngine;
using System.Collections.Generic;

public class AreaManager
{
	private static AreaManager _instance;

    public List<BaseArea> areas = new List<BaseArea>();
	public List<WaterArea> waterAreas = new List<WaterArea> ();

    /// <summary>
    /// Static scratch buffer cleared at the start of each Split; it holds the classifier result of
    /// one call only.
    /// </summary>
    private static MeshClassifier.BaseOutput<BaseArea.SubArea> classifierOutput = new MeshClassifier.BaseOutput<BaseArea.SubArea>();

	public static AreaManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new AreaManager();
			}
			return _instance;
		}
	}

    /// <summary>
    /// Reused by every ApplyAreaCuts call, so the reference it returns is overwritten by the next
    /// call.
    /// </summary>
    AreaCutter.AreaOutput _cutterOutput = new AreaCutter.AreaOutput();

    /// <summary>
    /// Called from BaseArea.OnEnable; a WaterArea goes into both lists so IsPointInsideWater scans
    /// only water areas.
    /// </summary>
    public void Register(BaseArea area)
    {
        areas.Add(area);
		if(area is WaterArea)
		{
			waterAreas.Add(area as WaterArea);
		}
    }

    public void Unregister(BaseArea area)
    {
        areas.Remove(area);
		if(area is WaterArea)
		{
			waterAreas.Remove(area as WaterArea);
		}
    }

    /// <summary>
    /// The areas in areaList may be cut, and the pieces are appended to foldData.areaOutput, so
    /// Unsplit can later undo exactly this call.
    /// </summary>
    public void Split(SplitData foldData, List<BaseArea> areaList)
    {
        classifierOutput.Clear();

        foreach (BaseArea area in areaList)
        {
            foreach (BaseArea.SubArea subArea in area.subAreas)
            {
                if (!subArea.enabled)
                    continue;

                MeshClassifier.ClassifyArea(subArea, foldData.splitLine, classifierOutput);
            }
        }

        // Counts are taken before cutting so only entries appended by this call are displaced; if
        // leftList already held 3 and 2 are added, only indices 3 and 4 move.
        int leftCount = foldData.areaOutput.leftList.Count;
        int rightCount = foldData.areaOutput.rightList.Count;

        AreaCutter.AreaOutput output = ApplyAreaCuts(foldData, foldData.areaOutput, classifierOutput);

        for (int i = leftCount; i < foldData.areaOutput.leftList.Count; i++)
        {
            DisplaceArea(foldData.areaOutput.leftList[i], foldData.leftOffset);
        }

        for (int i = rightCount; i < foldData.areaOutput.rightList.Count; i++)
        {
            DisplaceArea(foldData.areaOutput.rightList[i], foldData.rightOffset);
        }

        // Disabled originals are skipped by later classification and by the point and circle
        // queries; Unsplit turns them back on through deactivatedAreas.
        foreach (BaseArea.SubArea subArea in output.split)
        {
            subArea.enabled = false;
        }

        MeshClassifier.DebugDrawAreaOutput(classifierOutput, true, true, true, true);
    }

	/// <summary>
	/// Pushes the current offset before moving so UndisplaceArea can restore it; the history stores
	/// Vector2, so z is dropped on the push.
	/// </summary>
	void DisplaceArea(BaseArea.SubArea area, Vector3 delta)
	{
		area.offsetHistory.Add(area.offset);
		area.ApplyOffset(delta);
	}

	/// <summary>
	/// Pops the last pushed offset, so it needs a non-empty history, and each call must match one
	/// earlier DisplaceArea.
	/// </summary>
	void UndisplaceArea(BaseArea.SubArea area)
	{
		area.offset = area.offsetHistory[area.offsetHistory.Count - 1];
		area.offsetHistory.RemoveAt(area.offsetHistory.Count - 1);
	}

    /// <summary>
    /// Undoes one Split from splitData.areaOutput: created pieces leave their parent, each left and
    /// right entry pops one offset, and cut originals are enabled again.
    /// </summary>
    public void Unsplit(SplitData splitData)
    {
        foreach (BaseArea.SubArea subArea in splitData.areaOutput.createdAreas)
        {
            subArea.parent.subAreas.Remove(subArea);
	        ReturnSubArea(subArea);
            // One OnUnsplit per created piece mirrors the one OnSplit per piece in ApplyAreaCuts,
            // so the parent's split count returns to where it was.
            subArea.parent.OnUnsplit(splitData);
        }

        foreach (BaseArea.SubArea subArea in splitData.areaOutput.leftList )
        {
			UndisplaceArea(subArea);
        }

        foreach (BaseArea.SubArea subArea in splitData.areaOutput.rightList )
        {
			UndisplaceArea(subArea);
        }

        foreach (BaseArea.SubArea subArea in splitData.areaOutput.deactivatedAreas)
        {
            subArea.enabled = true;
        }
    }

    /// <summary>
    /// Cuts the sub-areas the classifier found crossing the line, copies the cutter's lists into
    /// output, then appends sub-areas lying wholly on one side, so Split displaces both kinds.
    /// </summary>
    public AreaCutter.AreaOutput ApplyAreaCuts(SplitData foldData, SplitAreaOutput output, MeshClassifier.BaseOutput<BaseArea.SubArea> classifier)
    {
        _cutterOutput.Clear();

        AreaCutter.Cut(classifier.intersectionList, foldData.splitLine.start, foldData.splitLine.end, false, false, _cutterOutput);

        output.deactivatedAreas.AddRange(_cutterOutput.split);
        output.createdAreas.AddRange(_cutterOutput.created);
        output.leftList.AddRange(_cutterOutput.left);
        output.rightList.AddRange(_cutterOutput.right);

        // Each created piece counts as one split on its parent; the first one disables the parent
        // through BaseArea.OnSplit.
        foreach (BaseArea.SubArea sa in _cutterOutput.created)
        {
            sa.parent.OnSplit(foldData);
        }

        output.leftList.AddRange(classifier.leftList);
        output.rightList.AddRange(classifier.rightList);

        return _cutterOutput;
    }

    /// <summary>
    /// The new sub-area shares the parent's transform, gets its bounding circle from the copied
    /// points and is appended to the parent's subAreas.
    /// </summary>
    public static BaseArea.SubArea CreateSubArea(FastValueList<Vector2> points, BaseArea parent)
    {
        BaseArea.SubArea subArea = new BaseArea.SubArea();

        subArea.points.Clear();
        subArea.points.AddRange(points);

        subArea.xform = parent.xform;
        subArea.parent = parent;
        BaseArea.CalculateBounds(subArea);
        parent.subAreas.Add(subArea);

        return subArea;
    }

    public static void ReturnSubArea(BaseArea.SubArea subArea)
    {
    }

    /// <summary>
    /// Rebuilds one area's split state from scratch: it is taken out of every recorded split, cut
    /// back to its first sub-area, returned to unsplitPosition, and then split again by each
    /// stacked split in order.
    /// </summary>
    public void DynamicSplitArea(BaseArea area)
    {
        SplitManager splitManager = GameController.instance.splitManager;
        Splitter splitter = splitManager.splitter;

        if (splitter.splitStack.Count == 0)
            return;

        RemoveFromSplitHistory(area);
        // RemoveFromSplitHistory must run first because it walks the current subAreas list, which
        // ReturnAllSubareas then shrinks to one entry.
        ReturnAllSubareas(area);        
        
        area.ResetSplitCount();
        area.xform.position = area.unsplitPosition;
        // Sub-area 0 must exist; it is reset to zero offset, empty history and enabled, so replay
        // starts from the unsplit shape.
        area.subAreas[0].offset = Vector3.zero;
        area.subAreas[0].offsetHistory.Clear();
        area.subAreas[0].enabled = true;

        dynamicAreaList[0] = area;

        // Replays from index 0 upward, because each split cuts the pieces produced by the splits
        // before it.
        for (int i = 0; i < splitter.splitStack.Count; i++)
        {
            SplitData subData = splitter.splitStack[i];
            Split(subData, dynamicAreaList);
        }
    }

    /// <summary>
    /// Single-slot list reused to pass one area to Split without allocating a new list each call.
    /// </summary>
    static List<BaseArea> dynamicAreaList = new List<BaseArea>() {null};

    /// <summary>
    /// Removes each current sub-area of the area from every stacked split's output lists, so the
    /// replay can append fresh entries without leaving stale ones.
    /// </summary>
    void RemoveFromSplitHistory(BaseArea area)
    {
        SplitManager splitManager = GameController.instance.splitManager;
        Splitter splitter = splitManager.splitter;

        foreach (SplitData subData in splitter.splitStack)
        {
            SplitAreaOutput output = subData.areaOutput;
            
            for (int i = 0; i < area.subAreas.Count; i++)
            {
                BaseArea.SubArea subArea = area.subAreas[i];

                output.deactivatedAreas.Remove(subArea);
                output.leftList.Remove(subArea);
                output.rightList.Remove(subArea);
                output.createdAreas.Remove(subArea);
            }
        }
    }

    void ReturnAllSubareas(BaseArea area)
    {
        // Walks backward so RemoveAt never shifts an unvisited entry, and stops at 1 so index 0,
        // the uncut shape, stays.
        for (int i = area.subAreas.Count - 1; i >= 1; i--)
        {
            BaseArea.SubArea subArea = area.subAreas[i];
            AreaManager.ReturnSubArea(subArea);
            area.subAreas.RemoveAt(i);
        }
    }

	/// <summary>
	/// True at the first water area containing pt; the hit or miss is drawn as a green or red
	/// circle for 2 seconds.
	/// </summary>
	public bool IsPointInsideWater(Vector3 pt)
	{
		for(int i = 0; i < waterAreas.Count; i++)
		{
			if(waterAreas[i].IsPointInside(pt))
			{
                DebugUtil.DebugDrawCircle(pt, 0.1f, Color.green, 2f, false);
				return true;
			}
		}
        DebugUtil.DebugDrawCircle(pt, 0.1f, Color.red, 2f, false);
		return false;
	}
}
