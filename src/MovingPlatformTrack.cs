/*
 * Draws a rectangular quad whose texture offset follows platform motion. Rebuild sizes the mesh
 * and UVs from the rectangle and derives aspectRatioScaler. FixedUpdate uses that value to turn
 * platform deltas into a UV offset written to _MainTex_ST. Platforms in the filtered list
 * contribute only while their current waypoint equals the chosen index. The tracking mode picks
 * which axes scroll.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingPlatformTrack : MonoBehaviour, IEditableRectangle
{
    public enum TrackingMode
    {
        TrackX, TrackY, TrackBoth
    }

    public MovingPlatform movingPlatform;
    public List<PlatformFilterTrack> filteredPlatforms;
    public TrackingMode trackingMode;

    private Material mat;
    private Vector2 texOffset = new Vector2(0, 0);
    public float uvScaler = 1;

    private static ShaderPropertyName SHADERPROP_MainTex_ST = new ShaderPropertyName("_MainTex_ST");

    [HideInInspector]
    public float aspectRatioScaler = 1;


    [System.Serializable]
    public class PlatformFilterTrack
    {
        public MovingPlatform platform;
        public int waypointIndex;
    }

    /// <summary>
    /// Setting rect through the property rebuilds the mesh; writing _rect directly does not.
    /// </summary>
    public Rect _rect = new Rect(0, 0, 10, 10);
    public Rect rect
    {
        get { return _rect; }

        set
        {
            _rect = value;
            Rebuild();
        }
    }

    void Awake()
    {
        // A private copy of the material keeps this track's offset from changing other renderers
        // that share the asset.
        mat = GetComponent<MeshRenderer>().sharedMaterial;
        mat = new Material(mat);
        GetComponent<MeshRenderer>().sharedMaterial = mat;
    }


    public void FixedUpdate()
    {
        // Negated so the offset moves against the platform's delta, converted from world units to
        // UV units by the scaler.
        float useDeltaMult = -aspectRatioScaler;
        float delta_x = 0;
        float delta_y = 0;

        if (movingPlatform != null)
        {
            delta_x += movingPlatform.deltaPosition.x * useDeltaMult;
            delta_y += movingPlatform.deltaPosition.y * useDeltaMult;
        }

        for (var i = 0; i < filteredPlatforms.Count; i++)
        {
            var platformInfo = filteredPlatforms[i];

            if (platformInfo.platform.CurrentWaypoint == platformInfo.waypointIndex)
            {
                delta_x += platformInfo.platform.deltaPosition.x * useDeltaMult;
                delta_y += platformInfo.platform.deltaPosition.y * useDeltaMult;
            }
        }


        if (trackingMode == TrackingMode.TrackX || trackingMode == TrackingMode.TrackBoth)
        {
            texOffset.x += delta_x;
        }

        if (trackingMode == TrackingMode.TrackY || trackingMode == TrackingMode.TrackBoth)
        {
            texOffset.y += delta_y;
        }
        
        // Keeps the offset magnitude below 1; C# remainder keeps the sign, so 1.3 becomes about
        // 0.3 and -1.3 about -0.3.
        texOffset.x = texOffset.x % 1;
        texOffset.y = texOffset.y % 1;

        mat.SetVector(SHADERPROP_MainTex_ST, new Vector4(1, 1, texOffset.x, texOffset.y));
    }

    public void Rebuild()
    {
        var mb = new MeshBuilder(4, 6);
        Color32 color = Color.white;
        UVRect uvRect = new UVRect(0, 0, 1, 1);

        if (trackingMode == TrackingMode.TrackX)
        {
            // Repeats the texture along the long axis: a 20 by 2 rect with uvScaler 1 gives a U
            // width of 10.
            uvRect.width = (_rect.width / _rect.height) * uvScaler;
        }
        else if (trackingMode == TrackingMode.TrackY)
        {
            uvRect.height = (_rect.height / _rect.width) * uvScaler;
        }

        mb.AddVertexFast(new Vector3(_rect.xMin, _rect.yMin), new Vector2(uvRect.x, uvRect.y), color);
        mb.AddVertexFast(new Vector3(_rect.xMax, _rect.yMin), new Vector2(uvRect.xMax, uvRect.y), color);
        mb.AddVertexFast(new Vector3(_rect.xMin, _rect.yMax), new Vector2(uvRect.x, uvRect.yMax), color);
        mb.AddVertexFast(new Vector3(_rect.xMax, _rect.yMax), new Vector2(uvRect.xMax, uvRect.yMax), color);
        mb.AddTriangleFast(0, 2, 1);
        mb.AddTriangleFast(1, 2, 3);

        mb.UpdateMesh();
        GetComponent<MeshFilter>().sharedMesh = mb.mesh;

        // UV units per world unit: for that 20 by 2 rect, 10 / 20 = 0.5, so a platform moving 1
        // unit shifts the offset by 0.5. TrackBoth takes the else branch with a V height of 1.
        if (trackingMode == TrackingMode.TrackX)
            aspectRatioScaler = uvRect.xMax / _rect.width;
        else
            aspectRatioScaler = uvRect.yMax / _rect.height;
    }
}
