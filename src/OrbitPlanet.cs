/*
 * Circles this object around a planet at its starting XY distance, keeping its own Z. A random
 * phase makes orbiters start at different angles. The per-frame position change is recorded in
 * deltaPos.
 */
using UnityEngine;

public class OrbitPlanet : MonoBehaviour
{
    public LevelSelectPlanet planet;
    public float orbitSpeed;
    public Vector3 deltaPos;
    public Vector3 lastPosition;

    private float originalDistance;
    private float originalZ;
    private float randomOffset;
    private Transform xform;

    void Awake()
    {
        xform = transform;
        // Distance is measured in XY only and fixed at Awake, so later changes to the radius are
        // not picked up.
        originalDistance = Vector2.Distance(planet.transform.position, xform.position);
        originalZ = xform.position.z;
        randomOffset = Random.value * 100;
    }

    void Update()
    {
        var xOffset = Mathf.Cos(Time.time * orbitSpeed + randomOffset);
        var yOffset = Mathf.Sin(Time.time * orbitSpeed + randomOffset);

        var newPos = planet.transform.position;
        newPos.x += xOffset * originalDistance;
        newPos.y += yOffset * originalDistance;
        newPos.z = originalZ;

        xform.position = newPos;
        deltaPos = (newPos - lastPosition);
        lastPosition = newPos;
    }
}
