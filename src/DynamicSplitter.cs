/*
 * Each physics step and each frame, meshes marked dynamic are put back at their unsplit positions
 * and cut again by every entry of the splitter's split stack, with each resulting piece shifted by
 * that entry's left or right offset. DoDynamicSplit first hands the pieces from its previous pass
 * back to the cutter, so createdObjects carries state from one call to the next. FixedUpdate can
 * limit a pass to physics meshes, and LateUpdate always handles every mesh. ResplitStaticMesh
 * applies the same stack to one non-dynamic mesh and records the results in each SplitData, which
 * ReturnChildren later undoes recursively. DoDynamicWorldObjects moves plain objects by the same
 * offsets without cutting them.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicSplitter : MonoBehaviour {
	public Splitter splitter;
	public bool debugBreakPerFold = false;
	public bool debugDraw = false;
	/// <summary>
	/// Reused scratch buffers that are cleared before each split entry, so a pass allocates no new
	/// outputs.
	/// </summary>
	private MeshClassifier.Output classifierOutput = new MeshClassifier.Output();
	private SplitCutOutput splitOutput = new SplitCutOutput();
	/// <summary>
	/// Pieces made by the last pass. The next DoDynamicSplit returns them to the pools. A
	/// physics-only pass releases only pieces from the physics pool and leaves the rest for the
	/// next full pass.
	/// </summary>
	private FastList<SplitMesh> createdObjects = new FastList<SplitMesh>(20);	//created per frame
	/// <summary>
	/// The working set for one pass. It is rebuilt from SplittableMesh.dynamicMeshList, then grows
	/// with new pieces and shrinks as meshes are deactivated, so later stack entries cut the
	/// results of earlier ones.
	/// </summary>
	private FastList<SplittableMesh> dynamicObjects = new FastList<SplittableMesh>(64);	//rebuilt per frame
	public bool physicsOnlyFixedUpdate = true;

	void FixedUpdate () {
		DoDynamicSplit(physicsOnlyFixedUpdate);
		DoDynamicWorldObjects(true);
	}
	void LateUpdate () {
		DoDynamicSplit();
		DoDynamicWorldObjects(false);
	}

	/// <summary>
	/// With physicsOnly set, the pass skips meshes without physics and keeps pieces that did not
	/// come from the physics pool.
	/// </summary>
	public void DoDynamicSplit(bool physicsOnly=false) {
		Cutter cutter = splitter.cutter;

		for (int i = 0; i < createdObjects.length; i++) {
			SplitMesh splitMesh = createdObjects[i];
			if (!splitMesh._isFromPhysicsPool && physicsOnly) {
				continue;
			}
			
			// Each released piece is reserved with the reservation manager before it is reset.
			// Both exits of this method clear those reservations with the same physicsOnly flag.
			cutter.reservationManager.SetPoolObjectReserved(splitMesh);

			splitMesh.DynamicReset();
			cutter.ReturnMeshBuilder(splitMesh.meshBuilder);
			splitMesh.meshBuilder = null;
			splitMesh.splittableMesh.meshBuilder = null;

			// The decrement re-examines index i, which now holds the element that followed the
			// removed one.
			createdObjects.RemoveAt(i);
			i--;
		}
		dynamicObjects.Clear();
		SplittableMesh[] dynamicMeshes = SplittableMesh.dynamicMeshList.array;
		for (int count = SplittableMesh.dynamicMeshList.length, meshIndex = 0; meshIndex < count; meshIndex++) {
			SplittableMesh mesh = dynamicMeshes[meshIndex];
			// A mesh left disabled is re-enabled here, even on a physics-only pass that then skips
			// it.
			if (!mesh.enabled) {
				mesh.enabled = true;
			}

			if (physicsOnly && !mesh.hasPhysics) {
				continue;
			}

			dynamicObjects.Add(mesh);
			mesh.children.Clear();

			// Restoring unsplitPosition stops offsets from earlier passes from adding up. The
			// bounding circle is rebuilt before classification uses it.
			mesh.xform.position = mesh.unsplitPosition;
			if (mesh.dynamicBoundingCircle) {
				mesh.GenerateBoundingCircle();
			}
		}

		// With no splits or no meshes, only the reservation cleanup runs.
		if (splitter.splitStack.Count == 0 || dynamicObjects.length == 0) {
			splitter.cutter.reservationManager.ClearReservedPoolObjects(physicsOnly);
			return;
		}
		if (debugDraw) {
			for (int i = 0; i < dynamicObjects.length; i++) {
				SplittableMesh mesh = dynamicObjects[i];
				DebugUtil.DebugDrawMesh(mesh.meshFilter.sharedMesh, mesh.xform, Color.magenta);
			}
		}

		// These cutter switches are off during dynamic cuts. After the loop they are set to true,
		// not to the values they had before.
		PhysicsCutter.ENABLE_SLIVERS = false;
		PhysicsCutter.ENABLE_VALIDATION = false;
		PhysicsCutter.ENABLE_SNAP_POINTS = false;
		// Entries are applied in stack order, and pieces created by one entry are cut by every
		// later entry.
		for (int splitDataIndex = 0; splitDataIndex < splitter.splitStack.Count; splitDataIndex++) {
			SplitData splitData = splitter.splitStack[splitDataIndex];

			classifierOutput.Clear();
			Splitter.GetMeshList(dynamicObjects, splitData, classifierOutput);

			splitOutput.Clear();
			splitter.ApplyCuts(splitData, splitOutput, classifierOutput, physicsOnly);

			createdObjects.AddRange(splitOutput.createdMeshes);
			for (int i = 0; i < splitOutput.createdMeshes.Count; i++) {
				SplitMesh createdMesh = splitOutput.createdMeshes[i];
				dynamicObjects.Add(createdMesh.splittableMesh);
				SplittableMesh.meshList.Remove(createdMesh.splittableMesh);
				// New pieces record their spawn spot as unsplitPosition, so the next pass resets
				// them from there.
				createdMesh.splittableMesh.unsplitPosition = createdMesh.splittableMesh.xform.position;
			}

			OffsetSplitResults(splitOutput, splitData, splitData.leftOffset, splitOutput.leftList, Color.blue);
			OffsetSplitResults(splitOutput, splitData, splitData.rightOffset, splitOutput.rightList, Color.green);

			// A deactivated mesh has been replaced by its pieces, so it is dropped before the next
			// entry classifies the list.
			for (int i = 0; i < splitOutput.deactivatedMeshes.Count; i++) {
				SplittableMesh mesh = splitOutput.deactivatedMeshes[i];
				dynamicObjects.Remove(mesh);
			}

			if (debugBreakPerFold) {
				// Pauses the editor after each entry so every fold can be inspected.
				Debug.Break();
			}
		}
		PhysicsCutter.ENABLE_SLIVERS = true;
		PhysicsCutter.ENABLE_VALIDATION = true;
		PhysicsCutter.ENABLE_SNAP_POINTS = true;
		splitter.cutter.reservationManager.ClearReservedPoolObjects(physicsOnly);
	}


	/// <summary>
	/// Scratch list that holds the single mesh and its growing set of pieces during a resplit.
	/// </summary>
	private List<SplittableMesh> staticResplitList = new List<SplittableMesh>();
	/// <summary>
	/// Returns without doing anything for dynamic meshes or an empty stack. Otherwise it drops the
	/// mesh's earlier pieces, restores its position, and cuts it by every entry. Results are
	/// appended to that entry's SplitData lists, where ReturnChildren can find them later. Unlike
	/// the dynamic pass, it disables the deactivated meshes.
	/// </summary>
	public void ResplitStaticMesh(SplittableMesh mesh) {
		if (mesh.isDynamic) {
			return;
		}
		if (splitter.splitStack.Count == 0) {
			return;
		}

		ReturnChildren(mesh);
		mesh.xform.position = mesh.unsplitPosition;
		mesh.enabled = true;
		staticResplitList.Clear();
		staticResplitList.Add(mesh);
		for (int splitDataIndex = 0; splitDataIndex < splitter.splitStack.Count; splitDataIndex++) {
			SplitData splitData = splitter.splitStack[splitDataIndex];

			classifierOutput.Clear();
			Splitter.GetMeshList(staticResplitList, splitData, classifierOutput);

			splitOutput.Clear();
			splitter.ApplyCuts(splitData, splitOutput, classifierOutput);
			
			splitData.createdMeshes.AddRange(splitOutput.createdMeshes);
			splitData.deactivatedMeshes.AddRange(splitOutput.deactivatedMeshes);
			splitData.leftList.AddRange(splitOutput.leftList);
			splitData.rightList.AddRange(splitOutput.rightList);

			foreach (SplittableMesh deactivatedMesh in splitOutput.deactivatedMeshes) {
				staticResplitList.Remove(deactivatedMesh);
			}
			foreach (SplitMesh createdMesh in splitOutput.createdMeshes) {
				staticResplitList.Add(createdMesh.splittableMesh);
				createdMesh.splittableMesh.unsplitPosition = createdMesh.splittableMesh.xform.position;
			}

			OffsetSplitResults(splitOutput, splitData, splitData.leftOffset, splitOutput.leftList, debugColor: Color.blue);
			OffsetSplitResults(splitOutput, splitData, splitData.rightOffset, splitOutput.rightList, debugColor: Color.green);

			MeshDeactivationManager.DeactivateList(splitOutput.deactivatedMeshes);
		}
	}
	/// <summary>
	/// Transform.Translate with a Vector3 moves in local space by default. A shift of (1, -2)
	/// therefore moves each mesh one unit along its own x axis and two units down its own y axis.
	/// </summary>
	public void OffsetSplitResults(SplitCutOutput output, SplitData splitData, Vector2 shiftAmount, FastList<SplittableMesh> outputList, Color debugColor) {
		for (int i = 0; i < outputList.Count; i++) {
			var mesh = outputList[i];
			mesh.xform.Translate(shiftAmount);

			if (debugDraw) {
				DebugUtil.DebugDrawMesh(mesh.meshFilter.sharedMesh, mesh.xform, debugColor);
			}
		}
	}

	/// <summary>
	/// Removes the mesh from every list of the stack read through GameController, then handles its
	/// children depth-first. Each child's descendants are returned before the child goes back to
	/// the cutter. Calls that start at depth 0 reach at most depth 16; a deeper call logs an error
	/// and stops.
	/// </summary>
	public void ReturnChildren(SplittableMesh mesh, int recurseDepth = 0) {
		if (recurseDepth > 16) {
			Debug.LogError("ruh roh. ReturnChildren stack became too deep. Aborting.");
			return;
		}
		List<SplitData> splitStack = GameController.instance.splitManager.splitter.splitStack;
		for (int i = 0; i < splitStack.Count; i++) {
			SplitData splitData = splitStack[i];

			splitData.deactivatedMeshes.Remove(mesh);
			splitData.leftList.Remove(mesh);
			splitData.rightList.Remove(mesh);

			if (mesh.splitMesh != null) {
				splitData.createdMeshes.Remove(mesh.splitMesh);
			}
		}

		for (int i = 0; i < mesh.children.length; i++) {
			SplitMesh child = mesh.children.array[i];
			// A self-child is skipped so the recursion cannot loop on itself.
			if (child.splittableMesh == mesh) {
				Debug.LogError("SplittableMesh became a child of itself. ruh roh.");
			} else {
				ReturnChildren(child.splittableMesh, recurseDepth+1);
				splitter.cutter.ReturnSplitMesh(child);
			}
		}
		mesh.children.Clear();
	}
	public void RemoveDynamicMesh(SplittableMesh mesh) {
		for (int i = 0; i < createdObjects.length; i++) {
			SplitMesh splitMesh = createdObjects[i];
			// Drops pieces cut from this mesh's root as well as the mesh's own piece.
			// RemoveAt(i--) revisits the shifted slot.
			if (splitMesh.parentObject.rootSplittableMesh == mesh || splitMesh.splittableMesh == mesh) {
				splitMesh.parentObject.children.Remove(splitMesh);
				createdObjects.RemoveAt(i--);
				splitter.cutter.ReturnSplitMesh(splitMesh);
			}
		}
	}


	/// <summary>
	/// During FixedUpdate, only objects flagged runInFixedUpdate are moved. Each entry tests the
	/// position already shifted by earlier entries. For example, two entries with rightOffset (2,0)
	/// move an object that stays on the right side of both by +4 in x. The z value is left
	/// unchanged.
	/// </summary>
	public void DoDynamicWorldObjects(bool isFixedUpdate) {
		List<SplitData> splitStack = splitter.splitStack;
		foreach(var dynamicObject in DynamicWorldObject.dynamicObjectList) {
			if (isFixedUpdate && !dynamicObject.runInFixedUpdate) {
				continue;
			}
			dynamicObject.xform.localPosition = dynamicObject.unsplitLocalPosition;
			Vector3 position = dynamicObject.xform.position;
			for (int i = 0; i < splitStack.Count; i++) {
				SplitData splitData = splitStack[i];
				if (splitData.GetLineAtZ(position.z).GetSide(position)) {
					//right
					position.x += splitData.rightOffset.x;
					position.y += splitData.rightOffset.y;
				} else {
					//left
					position.x += splitData.leftOffset.x;
					position.y += splitData.leftOffset.y;
				}
			}
			dynamicObject.xform.position = position;
		}
	}
}
