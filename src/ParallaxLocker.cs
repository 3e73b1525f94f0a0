/*
 * While a split is active, moves meshes whose root has lockParallaxOnSplit set against the
 * camera's motion, scaled by their depth. OnSplit stores the camera position as the reference
 * point. LateUpdate takes the camera's movement since that reference, shifts the locked meshes in
 * both split lists, and then moves the reference forward. movedParents stops a parent reached
 * through several children from being shifted twice in one frame.
 */
using System;

using UnityEngine;

public class ParallaxLocker : MonoBehaviour
{
	public SplitManager splitManager;
	public CameraController cameraController;

	private Vector3 lastPos, origCamPos;
	private Vector3 deltaPos;
	private float farPlane, farPlaneRatio, slideRatio;
	private FastList<SplittableMesh> movedParents = new FastList<SplittableMesh>(64);

	void Start()
	{
		farPlane = cameraController.cam.farClipPlane;
		// For example, a far plane of 1000 gives 15 / 1000 = 0.015.
		farPlaneRatio = 15f / farPlane;
		slideRatio = (farPlane / farPlaneRatio);
	}

	void OnEnable()
	{
		GameController.instance.splitManager.OnPerformSplit += OnSplit;
	}

	void OnDisable()
	{
		GameController.instance.splitManager.OnPerformSplit -= OnSplit;
	}

	private void OnSplit(SplitData split)
	{
		origCamPos = GameController.instance.cameraController.xform.position;
		lastPos = origCamPos;
	}

	void LateUpdate()
	{
		SplitData splitData = splitManager.CurrentSplit;

		if (splitData == null)
			return;

		Vector3 pos = cameraController.xform.position;
		deltaPos = pos - lastPos;

		// The reference is updated only when the camera has moved.
		if (deltaPos.sqrMagnitude == 0)
			return;

		ShiftLockedMeshes(splitData.leftList);
		ShiftLockedMeshes(splitData.rightList);

		movedParents.Clear();
		lastPos = pos;
	}

	private void ShiftLockedMeshes(FastList<SplittableMesh> meshList)
	{
		int numMeshes = meshList.length;
		SplittableMesh[] meshes = meshList.array;

		for (int index = 0; index < numMeshes; index++)
		{
			SplittableMesh mesh = meshes[index];

			if (mesh.rootSplittableMesh.lockParallaxOnSplit)
				ShiftLockedMesh(mesh);
		}
	}

	private void ShiftLockedMesh(SplittableMesh mesh)
	{
		// The ratio reduces to z / 15 because farPlane cancels out; a mesh at z 30 is shifted back
		// by twice the camera's movement.
		float zRatio = ((mesh.rootSplittableMesh.unsplitPosition.z / farPlane) / farPlaneRatio);
		Vector3 shift = -deltaPos * zRatio;
		mesh.xform.Translate(shift, Space.World);

		if (mesh.splitMesh != null && mesh.splitMesh.parentObject != null && !movedParents.Contains(mesh.splitMesh.parentObject))
		{
			movedParents.Add(mesh.splitMesh.parentObject);
			// The parent is marked before the recursive call, which ends the chain once it reaches
			// a parent already visited.
			ShiftLockedMesh(mesh.splitMesh.parentObject);
		}
	}
}
