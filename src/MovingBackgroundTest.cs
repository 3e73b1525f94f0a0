/*
 * While a split is active and not locked, counteracts camera motion on meshes flagged to lock
 * parallax, shifting each by the camera's frame delta scaled by its depth. HandleAction resets the
 * reference camera position when a split is performed. LateUpdate measures the delta and skips
 * frames with no movement. MoveBGElement moves each mesh and its split parents.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingBackgroundTest : MonoBehaviour
{
    List<SplittableMesh> movedObjects = new List<SplittableMesh>();
    private Vector3 origCamPos;
    private Vector3 deltaPos;
    private Vector3 lastPos;

    public bool log;
    private float camZ;
    public float scaler = 1;
    private float farPlane;
    private float farPlaneRatio;

    void Start()
    {
        // Assignment replaces any handler already set on the split manager rather than adding to
        // it.
        GameController.instance.splitManager.OnPerformSplit = HandleAction;
    }

    private void HandleAction(SplitData obj)
    {
        origCamPos = GameController.instance.cameraController.xform.position;
        lastPos = origCamPos;
    }


    void LateUpdate()
    {
        SplitData splitData = GameController.instance.splitManager.CurrentSplit;

        if (splitData == null)
        {
            return;
        }

        if (splitData.locked)
        {
            return;
        }

        CameraController controller = GameController.instance.cameraController;
        var camPos = controller.xform.position;
        deltaPos = camPos - lastPos;
        if (deltaPos.sqrMagnitude == 0)
        {
            return;
        }

        camZ = camPos.z;
        farPlane = controller.cam.farClipPlane;
        // The far plane cancels out, so intensity is z divided by 15: a mesh at z 30 moves by
        // minus twice the camera delta, times scaler.
        farPlaneRatio = 15 / farPlane;

        if (log)
        {
            Debug.Log("DELTAPOS=" + deltaPos.x + ", " + deltaPos.y);
        }

        foreach (var obj in splitData.leftList)
        {
            if (obj.rootSplittableMesh.lockParallaxOnSplit)
            {
                MoveBGElement(obj);
            }
        }

        foreach (var obj in splitData.rightList)
        {
            if (obj.rootSplittableMesh.lockParallaxOnSplit)
            {
                MoveBGElement(obj);
            }
        }

        // The moved set is cleared each frame, so a mesh found in both lists or reached again as a
        // parent moves only once per frame.
        movedObjects.Clear();
        lastPos = camPos;
    }

    void MoveBGElement(SplittableMesh mesh)
    {
        if (movedObjects.Contains(mesh))
        {
            return;
        }

        movedObjects.Add(mesh);
        var parallaxIntensity = mesh.xform.position.z / farPlane / farPlaneRatio;
        var deltaFinal = -deltaPos * parallaxIntensity * scaler;
        mesh.xform.Translate(deltaFinal);

        if (log)
        {
            Debug.Log("OBJECT Z=" + mesh.xform.position.z + " DELTAPOS=" + deltaFinal.x + ", " + deltaFinal.y, mesh);
        }

        //if this is a split, base it off of parent. otherwise things start drifting.
        if (mesh.splitMesh != null && mesh.splitMesh.parentObject != null)
        {
            // Recursion walks up the parent chain, and the moved-set check stops any mesh from
            // being shifted twice.
            MoveBGElement(mesh.splitMesh.parentObject);
        }
    }
}
