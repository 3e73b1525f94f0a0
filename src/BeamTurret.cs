/*
 * Each LateUpdate traces a beam from the aimer's muzzle as a chain of linecast segments, one
 * pooled BeamInstance per segment. The chain bends at reflective split meshes, jumps over a
 * shifted split line, and is drawn into the LineDrawer mesh shown by beamMesh. Switchable and
 * Powered callbacks set beamActive, and UpdateBeam compares it with wasBeamActive to start or stop
 * audio and segments. Only the last segment's collider drives the hit effects: killing or powering
 * WalkyDudes, powering a LaserOutlet, and one-shot and looping surface sounds. currentCollider,
 * currentOutlet and surfaceSound carry that hit state across frames between the start, update and
 * stop hit methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BeamTurret : MonoBehaviour
{
    public bool beamActive = true;
    public float beamCornerSize = 1;

    public float beamUVScaler = 1;

    public float aimerRotateSpeed = 20;
    public float range = 5;
    public float muzzleLength = .5f;
    /// <summary>
    /// Degrees. UpdateAimerRotation turns the aimer to angle - 180 about Z, and LateUpdate compares
    /// angle with lastAimerAngle to resplit the aimer mesh.
    /// </summary>
    public float angle;
    public bool killsEnemies = true;
    public bool killsCritters = true;
    public MeshFilter beamMesh;
    public float beamWidth;
    public float beamWidthJitter;
    public float beamUVScalerJitter;
    public Color beamColor;
    public float beamRandomness;
    public float beamSlideScaler;
    public float beamCornerSizeJitter;
    public Transform aimer;

    public LayerMask raycastLayerMask;

    /// <summary>
    /// A reflection continues the beam only while the number of segments traced so far is at most
    /// this; split crossings continue regardless. With 2, the beam can bounce at the ends of its
    /// first and second segments but stops at the third.
    /// </summary>
    public int maxReflections;

    public float beamDistScaler;

    public float beamZ;

    /// <summary>
    /// Number of BeamInstances used by the last UpdateBeam pass; the next pass shuts down any
    /// pooled instances beyond its own count.
    /// </summary>
    private int activeBeams;
    private LineDrawer lineDrawer;

    [NonSerialized]
    public Transform xform;

    /// <summary>
    /// Where the beam is truncated.
    /// </summary>
    [NonSerialized]
    public Vector3 endpoint;

    /// <summary>
    /// Segments are reused by index across frames; the list only grows, and unused entries are shut
    /// down rather than removed.
    /// </summary>
    public List<BeamInstance> beamInstances = new List<BeamInstance>();

    private float lastAimerAngle;

    /// <summary>
    /// beamActive as of the previous UpdateBeam, so on and off edges can be detected.
    /// </summary>
    bool wasBeamActive;

    //  handle to audio loop instance, used for pausing/fading
    TatInstance audioLoop;

    /// <summary>
    /// Collider under the end of the last segment, mapped to the root split mesh's collider where
    /// there is one; StopHittingCollider runs on it before it is replaced.
    /// </summary>
    Collider2D currentCollider;
    /// <summary>
    /// Outlet of the root split mesh currently hit, or null; its power follows the beam until
    /// StopHittingCollider turns it off.
    /// </summary>
    LaserOutlet currentOutlet;

    //  handle to the sound playing where the beam hits a surface
    TatInstance surfaceSound;
    public SoundSpeedModifier surfaceSoundSpeed;

    public enum TargetType
    {
        Dudes,
        Droids,
        All,
        None
    }

    // Use this for initialization
    void Start()
    {
        xform = transform;
        lastAimerAngle = angle;

        lineDrawer = new LineDrawer(xform);
        beamMesh.sharedMesh = lineDrawer.Mesh;

        // UpdateStatus is given as both callbacks of each registration, so any switch or power
        // change recomputes beamActive, and the next UpdateBeam acts on it.
        Switchable.Initialize(this, UpdateStatus, UpdateStatus);
        Powered.Initialize(this, UpdateStatus, UpdateStatus);

        //  Don't play one-shot sounds at startup.  (Could be in middle of playback.)
        allowOneShotSFX = false;

        UpdateStatus();
        // The first UpdateBeam sees wasBeamActive false, so an active beam still starts its
        // looping sound here; only the laserStart one-shot is suppressed.
        UpdateBeam();

        allowOneShotSFX = true;
    }

    public void UpdateStatus()
    {
        // The beam is on only when it is both switched on and powered.
        beamActive = Switchable.IsSwitchedOn(this) && Powered.HasPower(this);
    }

    public BeamInstance GetBeam(int index)
    {
        BeamInstance beam;
        // Indices are requested in order from 0, so a missing index always equals Count and the
        // new instance lands at that index. Startup does nothing for an instance that is already
        // active.
        if (beamInstances.Count > index)
        {
            beam = beamInstances[index];
        }
        else
        {
            beam = new BeamInstance(this);
            beamInstances.Add(beam);
        }

        beam.Startup();
        return beam;
    }

    void OnEnable()
    {
        ObjectRegistry.lasers.Add(this);
    }

    void OnDisable()
    {
        ObjectRegistry.lasers.Remove(this);

        ShutdownAllBeams();
    }

    void ShutdownAllBeams()
    {
        // The mesh is cleared only if something was drawn; then every instance is shut down, and
        // sounds and the current target's power are released with a fade.
        if (activeBeams > 0)
            lineDrawer.Clear();

        foreach (var b in beamInstances)
            b.Shutdown();

        activeBeams = 0;

        if (audioLoop != null)
        {
            audioLoop.Stop(Globals.instance.rtpcFadeoutDefault);
            audioLoop = null;
        }

        if (surfaceSound != null)
        {
            surfaceSound.Stop(Globals.instance.rtpcFadeoutDefault);
            surfaceSound = null;
        }

        // StopHittingCollider does not use its segment argument, so null is accepted here.
        if (currentCollider != null)
            StopHittingCollider(currentCollider, null);
        currentCollider = null;
    }

    bool allowOneShotSFX = true;
    void UpdateBeam()
    {
        // Turning off shuts everything down and plays laserStop unless one-shots are suppressed
        // during Start.
        if (!beamActive && wasBeamActive)
        {
            ShutdownAllBeams();
            if (allowOneShotSFX)
            {
                this.SFXTrigger(AudioLibrary.instance.laserStop);
                if (audioLoop != null)
                {
                    audioLoop.Stop(Globals.instance.rtpcFadeoutDefault);
                    audioLoop = null;
                }
            }
        }
        else if (beamActive && !wasBeamActive)
        {
            // Turning on may skip the start one-shot, but the laser loop always starts and is kept
            // in audioLoop for positioning and fading.
            if(allowOneShotSFX)
                this.SFXTrigger(AudioLibrary.instance.laserStart);

            audioLoop = this.SFXTrigger(AudioLibrary.instance.laserLoop);
        }

        wasBeamActive = beamActive;

        if (!beamActive)
            return;

        // Remembers the previous pass's segment count for the cleanup loop after drawing.
        int lastActiveBeams = activeBeams;
        int index = 0;
        float raycastDist = 0;
        BeamInstance beamInst = null;
        activeBeams = 0;

        Vector2 direction = aimer.transform.up;
        Vector2 startPosition = (Vector2)transform.position + (direction * muzzleLength);

        startPosition = (Vector2)GameController.instance.splitManager.GetSplitPosition(startPosition);

        // The UV offset scrolls with time plus a random jitter each frame; beamSlideScaler 2 at
        // time 3 with a random part of 0.1 gives 6.1.
        lineDrawer.uvStart = UnityEngine.Random.value * beamRandomness + Time.time * beamSlideScaler;

        lineDrawer.color = beamColor;

        // Width and UV scale are likewise re-rolled each frame, between the base value and the
        // base plus its jitter.
        lineDrawer.uvScaler = beamUVScaler + UnityEngine.Random.value * beamUVScalerJitter;

        lineDrawer.width = beamWidth + (beamWidthJitter * UnityEngine.Random.value);

        Vector3 xformedEndpoint;
        // The drawer receives points in this turret's local space, so every world point is
        // converted first.
        Vector3 startPoint = xform.InverseTransformPoint(startPosition);

        lineDrawer.Begin();
        lineDrawer.StartNewLine(startPoint);
        lineDrawer.AddCornerCap(startPoint, beamCornerSize + GetBeamCornerJitter());

        do
        {
            beamInst = GetBeam(index);
            index++;
            activeBeams++;
            // Each segment gets only the range that is left; with range 5 and a first segment of
            // 3, the second can reach at most 2.
            beamInst.UpdateSegment(startPosition, direction, range - raycastDist);

            xformedEndpoint = xform.InverseTransformPoint(beamInst.endPos);
            lineDrawer.AddPoint(xformedEndpoint, false);
            raycastDist += beamInst.beamLength;

            // Crossing a split ends the drawn line and starts a new one at the exit point,
            // direction unchanged, leaving a gap where the split opens.
            if (beamInst.crossedSplit)
            {
                var lpos = xform.InverseTransformPoint(beamInst.splitExitPoint);
                lineDrawer.StartNewLine(lpos);

                startPosition = beamInst.splitExitPoint;
            }
            else if (beamInst.reflected && (index <= maxReflections))
            {
                // A bounce keeps one continuous line, going on from the hit point along the
                // reflected direction, with a corner cap.
                direction = beamInst.reflectionDirection;
                startPosition = beamInst.endPos;

                lineDrawer.AddCornerCap(xformedEndpoint, beamCornerSize + GetBeamCornerJitter());
            }
            else
            {
                // A plain hit, no hit, or a bounce beyond maxReflections ends the beam.
                break;
            }
        }
        while (true);

        // beamInst is the last segment here, so only its collider counts as the beam's target.
        UpdateBeamEndpoint(beamInst.currentCollider, beamInst);

        if (audioLoop != null)
        {
            var listenerWorldPoint = GameController.instance.cameraController.xform.position;
            // startPosition now holds the last segment's start, not the muzzle; the loop sound
            // moves to the beam point nearest the camera.
            var bestAudioPoint = GetPointClosestToBeam(startPosition, listenerWorldPoint);
            audioLoop.SetPosition(bestAudioPoint);
        }

        lineDrawer.AddCornerCap(xformedEndpoint, beamCornerSize + GetBeamCornerJitter());
        lineDrawer.Finish();

        //Shut down any leftover beam instances.
        for (; lastActiveBeams > activeBeams; lastActiveBeams--)
        {
            // With 4 segments last frame and 2 now, indices 3 and 2 are shut down, which releases
            // their colliders.
            beamInstances[lastActiveBeams - 1].Shutdown();
        }

        // The world position of the final segment's end.
        endpoint = xform.TransformPoint(xformedEndpoint);
    }

    Vector2 GetPointClosestToBeam(Vector2 startPos, Vector2 pt)
    {
        // Seeded with startPos so there is a result even with no segments; squared distances are
        // compared, which avoids square roots.
        Vector2 bestPt = startPos;

        float bestDist = Vector2.SqrMagnitude(startPos - pt);

        for (int i = 0; i < activeBeams; i++)
        {
            // These indices are active, so GetBeam only returns them without restarting them.
            var beam = GetBeam(i);

            Vector2 consider = LineSegment.ClosestPointOnLineSegment(beam.startPos, beam.endPos, pt);
            float newDist = Vector2.SqrMagnitude(consider - pt);

            if (newDist < bestDist)
            {
                bestDist = newDist;
                bestPt = consider;
            }
        }

        return bestPt;
    }

    public float GetBeamCornerJitter()
    {
        // A uniform value from 0 to beamCornerSizeJitter, added to beamCornerSize for each cap.
        return UnityEngine.Random.value * beamCornerSizeJitter;
    }

    public Color BeamColor
    {
        // Always white, whatever beamColor is; in this code it only colours the gizmo.
        get { return Color.white; }
    }

    void LateUpdate()
    {
        UpdateBeam();

        //If the aimer has changed, re-split the mesh, as well.
        if (angle != lastAimerAngle)
        {
            // The resplit runs after this frame's beam is drawn, whenever angle differs from last
            // frame's.
            aimer.GetComponent<SplittableMesh>().DynamicResplit();
        }

        lastAimerAngle = angle;
    }

    void UpdateAimerRotation()
    {
        // An angle of 90 gives a local rotation of -90 degrees about Z.
        aimer.transform.localRotation = Quaternion.AngleAxis(angle - 180, Vector3.forward);
    }

    public void UpdateBeamEndpoint(Collider2D collider, BeamInstance segment)
    {
        //Beams are colliding with a child of parent mesh. Set collider to root's collider.
        if (collider != null)
        {
            // Pieces of one split mesh map to the root's first collider, so moving between pieces
            // is not a new hit.
            SplittableMesh meshChild = collider.GetComponent<SplittableMesh>();
            if (meshChild != null)
            {
                collider = meshChild.rootSplittableMesh.GetCollider(0);
            }
        }

        //It's new.
        if (collider != currentCollider)
        {
            //Don't unless we've been beaming.
            if (currentCollider != null)
            {
                StopHittingCollider(currentCollider, segment);
            }
            currentCollider = collider;

            if (currentCollider != null)
            {
                StartHittingCollider(collider, segment);
            }
        }
        else if (currentCollider != null)
        {
            UpdateHittingCollider(currentCollider, segment);
        }
    }

    void StartHittingCollider(Collider2D collider, BeamInstance segment)
    {
        // The dude dies when its enemy flag matches an enabled kill option, and a dude that needs
        // power is powered by the beam either way.
        if (collider.GetComponent<WalkyDude>() != null)
        {
            WalkyDude dude = collider.GetComponent<WalkyDude>();

            if (killsEnemies && dude.isEnemy)
                dude.Die(WalkyDude.DeathType.Laser);
            if (killsCritters && !dude.isEnemy)
                dude.Die(WalkyDude.DeathType.Laser);

            if (dude.needsPower)
                dude.SetPowered(true);
        }

        SplittableMesh child = collider.GetComponent<SplittableMesh>();
        if (child != null)
        {
            SplittableMesh smesh = child.rootSplittableMesh;
            // currentOutlet is set only when the collider belongs to a split mesh: the root's
            // LaserOutletTarget supplies it, otherwise it becomes null.
            LaserOutletTarget outletTarget = smesh.GetComponent<LaserOutletTarget>();
            currentOutlet = outletTarget != null ? outletTarget.outlet : null;
            UpdateLaserOutlet(segment);
        }
        if (allowOneShotSFX)
        {
            // At most one one-shot plays: a powerdish hit wins over a deflection, which wins over
            // a plain surface hit.
            TatSoundObject sfx = null;
            if (currentOutlet != null)
                sfx = AudioLibrary.instance.laserPowerdishHit;
            else if (segment.reflected)
                sfx = AudioLibrary.instance.laserDeflected;
            else
                sfx = AudioLibrary.instance.laserSurfaceHit;

            if (sfx != null)
                AudioLibrary.sfxPoint(sfx, segment.endPos);
        }

        //  Create a new sfx at the beam intersection point.
        surfaceSound = AudioLibrary.sfxPoint(AudioLibrary.instance.laserSurfaceLoop, segment.endPos, 0);
        // The surface loop starts even while one-shots are suppressed; its speed modifier is
        // initialised at the hit point before any update.
        surfaceSoundSpeed.Init(segment.endPos);
    }

    private void UpdateHittingCollider(Collider2D collider, BeamInstance segment)
    {
        //It's the same.
        UpdateLaserOutlet(segment);

        // Each frame of the same hit re-checks the outlet and moves the surface loop and its speed
        // tracking to the new hit point.
        if (surfaceSound != null)
        {
            surfaceSoundSpeed.Update(segment.endPos, surfaceSound);
            surfaceSound.SetPosition(segment.endPos);
        }
    }

    void StopHittingCollider(Collider2D collider, BeamInstance segment)
    {
        if (collider.GetComponent<WalkyDude>() != null)
        {
            WalkyDude dude = collider.GetComponent<WalkyDude>();

            // Power given at the start of the hit is withdrawn.
            if (dude.needsPower)
                dude.SetPowered(false);
        }

        // The outlet is switched off and cleared; segment is not used here.
        if (currentOutlet != null)
        {
            currentOutlet.SetPower(false);
            currentOutlet = null;
        }

        // Set sfx to fade out.
        if (surfaceSound != null)
        {
            surfaceSound.Stop(Globals.instance.rtpcFadeoutDefault);
            surfaceSound = null;
        }
    }

    void UpdateLaserOutlet(BeamInstance segment)
    {
        if (currentOutlet != null)
        {
            // The outlet judges from the turret and segment whether the beam counts, and its power
            // follows that answer every frame.
            if (currentOutlet.IsBeamValid(this, segment))
            {
                currentOutlet.SetPower(true);
            }
            else
            {
                currentOutlet.SetPower(false);
            }
        }
    }

    public void OnDrawGizmosSelected()
    {
        // The editor preview applies angle to the aimer, then draws one straight cast of full
        // range with no reflections or splits; startPosition becomes the far end or the first hit.
        UpdateAimerRotation();

        Vector2 direction = aimer.transform.up;
        Vector2 startPosition = (Vector2)transform.position + (direction * range);
        RaycastHit2D[] raycastResults = new RaycastHit2D[1];

        if (Physics2D.LinecastNonAlloc(transform.position, startPosition, raycastResults, raycastLayerMask) > 0)
        {
            startPosition = raycastResults[0].point;
        }

        Gizmos.color = BeamColor;
        Gizmos.DrawLine(transform.position, startPosition);
    }

    public class BeamInstance
    {
        /// <summary>
        /// Shared by every instance and sized 1, so only the nearest hit is kept.
        /// UpdateHittingCollider reads its normal, so that read must follow this instance's own
        /// cast before any other instance casts.
        /// </summary>
        private static RaycastHit2D[] raycastResults = new RaycastHit2D[1];

        public Vector3 startPos;
        public Vector3 endPos;
        public BeamTurret parent;
        public Collider2D currentCollider;
        public bool reflected;
        public Vector2 reflectionDirection;
        public bool crossedSplit;
        public Vector2 splitExitPoint;

        /// <summary>
        /// Stays -1 until UpdateSegment first measures the segment.
        /// </summary>
        public float beamLength = -1;

        /// <summary>
        /// Makes repeated Startup or Shutdown calls do nothing.
        /// </summary>
        public bool isActive;

        public BeamInstance(BeamTurret parent)
        {
            this.parent = parent;
            isActive = false;
        }

        public void Startup()
        {
            if (isActive)
                return;

            currentCollider = null;
            beamLength = -1;
            reflected = false;
            isActive = true;
        }

        public void Shutdown()
        {
            if (!isActive)
                return;

            if (currentCollider != null)
            {
                // reflected is cleared, so a restarted instance begins as a straight segment.
                StopHittingCollider(currentCollider);
            }
            currentCollider = null;
            isActive = false;
        }

        public void UpdateSegment(Vector2 startPosition, Vector2 direction, float range)
        {
            // The cast starts 0.001 along the direction, so a segment that starts on the surface
            // just hit does not report that surface at its start.
            startPos = startPosition + (direction * .001f);
            // Without a hit, the segment runs its full range.
            endPos = startPosition + (direction * range);

            crossedSplit = false;

            var split = GameController.instance.splitManager.CurrentSplit;

            var numResults = Physics2D.LinecastNonAlloc(startPos, endPos, raycastResults, parent.raycastLayerMask);
            if (numResults > 0)
            {
                endPos = raycastResults[0].point;
                var col = raycastResults[0].collider;

                if (split != null)
                {
                
                    // The split only matters once a side has shifted: 0.01 on the squared length
                    // means a shift longer than 0.1 units, so a shift of (0.05, 0) is ignored.
                    if (split.rightTangentShift.sqrMagnitude > 0.01f || split.leftTangentShift.sqrMagnitude > 0.01f)
                    { 
                        bool startSide = split.GetSide(startPos);
                        bool endSide = split.GetSide(endPos);
                        // A segment whose ends lie on different sides is cut at the split line,
                        // offset by the start side's shift.
                        if (startSide != endSide)
                        {
                            Vector2 splitPoint = Vector2.zero;
                            var ls = split.GetLineAtZ(0);
                            if (startSide)
                            {
                                ls.start += split.rightTangentShift;
                                ls.end += split.rightTangentShift;
                            }
                            else
                            {
                                ls.start += split.leftTangentShift;
                                ls.end += split.leftTangentShift;
                            }

                            if (Util.IntersectLineSegmentsV2(startPos, endPos, ls.start, ls.end, ref splitPoint))
                            {
                                endPos = splitPoint;

                                // Dropping the collider gives the cut point no hit effects.
                                col = null;
                                crossedSplit = true;

                                // The exit point is the cut point moved across the gap by the
                                // difference of the shifts, toward the end's side, then pulled
                                // back 0.1 along the direction. Right shift (1,0), left (-1,0) and
                                // the end on the true side give splitPoint + (2,0) - 0.1 *
                                // direction.
                                splitExitPoint = (endSide ? 1.0f : -1.0f) * (split.rightTangentShift - split.leftTangentShift) + splitPoint;
                                splitExitPoint -= direction * .1f;
                            }
                        }
                    }
                }

                // A new collider clears reflected and sets it again if its root mesh is
                // reflective; a collider that is hit again keeps its flag.
                if (col != currentCollider)
                {
                    //Don't unless we've been beaming.
                    if (currentCollider != null)
                    {
                        StopHittingCollider(currentCollider);

                    }
                    currentCollider = col;
                    if (col != null)
                    {
                        BeginHittingCollider(col);
                    }
                }

                if (currentCollider != null)
                {
                    UpdateHittingCollider(currentCollider);
                }
            }
            else
            {
                //Stop hitting the old collider.
                if (currentCollider != null)
                {
                    // No hit clears the collider and the reflected flag.
                    StopHittingCollider(currentCollider);
                    currentCollider = null;
                }
            }

            // Measured from the nudged start, so it is 0.001 shorter than the traced reach.
            beamLength = Vector2.Distance(startPos, endPos);
        }

        void BeginHittingCollider(Collider2D collider)
        {
            SplittableMesh meshChild = collider.GetComponent<SplittableMesh>();
            if (meshChild != null)
            {
                SplittableMesh smesh = meshChild.rootSplittableMesh;
                // Reflectivity is taken from the root split mesh, not from the piece that was hit.
                if (smesh.isReflective)
                {
                    reflected = true;
                }
            }
        }

        void StopHittingCollider(Collider2D collider)
        {
            reflected = false;
        }

        void UpdateHittingCollider(Collider2D collider)
        {
            if (reflected)
            {
                // The segment is mirrored about the hit normal; travelling (1,-1) onto a floor
                // with normal (0,1) gives (1,1), normalized.
                reflectionDirection = Vector2.Reflect(endPos - startPos, raycastResults[0].normal).normalized;
            }
        }
    }
}
