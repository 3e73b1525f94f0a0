/*
 * Resplits the mesh once every frequency seconds of frame time.
 */
using UnityEngine;

public class TestStaticRebuilder : MonoBehaviour
{
    public SplittableMesh splittableMesh;
    public float frequency;
    private float nextUpdate;

    void Start()
    {
        nextUpdate = frequency;
    }

    void Update()
    {
        nextUpdate -= Time.deltaTime;

        // Zero or negative frequency resplits every frame. For example, 0.5 at 60 fps fires
        // roughly every 30 frames.
        if(nextUpdate < 0.0f || frequency <= 0.0f)
        {
            splittableMesh.DynamicResplit();
            nextUpdate = frequency;
        }
    }
}
