/*
 * Draws the line between two level markers as a sprite. It starts at the edge of the source
 * marker's ring and stretches toward the target, stopping at the target's ring. BuildConnection
 * must run before UpdateLine, because it stores both markers and the cached transform. Progress
 * from 0 to 1 sets how much of that gap is drawn: through scaleY for normal links, or tiled-sprite
 * height for planetary ones. TweenProgress animates it.
 */
using UnityEngine;
using System;

public class LevelMarkerConnector : MonoBehaviour
{
    // This script assumes it's a child of the level marker
    // with the sprite resized so it stretches from the center to the bottom of the sprite.

    public tk2dBaseSprite sprite;
    public bool isPlanetaryLink = false;

    private MeshRenderer spriteRenderer;
    private MeshRenderer progressedSpriteRenderer;
    private float linkLength;
    private LevelMarker fromMarker;
    private LevelMarker toMarker;
    private Vector3 startPos;
    private Vector3 endPos;
    private Transform xform;
    private float origSpriteScaleX;
    private bool flipLink;


    public float linkLengthMultiplier = 1;

    void Awake()
    {
        spriteRenderer = sprite.GetComponent<MeshRenderer>();
        origSpriteScaleX = sprite.scaleX;
    }

    public void BuildConnection(LevelMarker fromMarker, LevelMarker toMarker)
    {
        this.fromMarker = fromMarker;
        this.toMarker = toMarker;
        this.xform = transform;
        if (isPlanetaryLink)
            sprite.color = Color.white;
        else
            sprite.color = fromMarker.visuals.InactiveColor;
        UpdateOffsets();
        UpdateLine();
        Progress = 0f;
    }

    public void UpdateOffsets()
    {
        _startOffset = fromMarker.visuals.OuterRadius;
        _endOffset = toMarker.visuals.OuterRadius;
    }

    public void UpdateLine()
    {
        UpdateOffsets();
        var delta = toMarker.transform.position - fromMarker.transform.position;
        startPos = fromMarker.transform.position + (delta.normalized * _startOffset);
        xform.position = startPos;
        // For example, markers 5 units apart with ring radii of 0.5 each leave a 4-unit gap. At
        // multiplier 1, linkLength is 400, and Progress 0.5 draws 200.
        linkLength = (delta.magnitude - _startOffset - _endOffset) * 100 * linkLengthMultiplier; // 100px per unit
        endPos = startPos + delta.normalized * (delta.magnitude - _startOffset - _endOffset);

        // Progress mirrors the sprite's X scale for links that point left.
        if (delta.x < 0)
            flipLink = true;

        // For links with a depth difference, the sprite is first turned in the XY plane toward the
        // target, then tilted about the perpendicular axis by the elevation angle. angle2 works
        // out to 0 when delta.z is 0, so flat links need only the first rotation.
        if (delta.z != 0)
        {
            var strafeDir = Vector3.Cross(Vector3.forward, new Vector3(delta.x, delta.y).normalized);
            var angle2 = Mathf.Atan2(new Vector2(delta.x, delta.y).magnitude, delta.z) * Mathf.Rad2Deg - 90; // strafe

            xform.localRotation = Quaternion.identity;
            xform.Rotate(Vector3.forward, Extensions.VectorToRad(delta) * Mathf.Rad2Deg - 90, Space.Self);
            xform.Rotate(strafeDir, angle2, Space.Self);
        }
        else
            xform.localRotation = Quaternion.AngleAxis(Extensions.VectorToRad(delta) * Mathf.Rad2Deg - 90, Vector3.forward);

        // Re-applying the stored progress rescales the sprite to the new linkLength.
        Progress = _progress;
    }

    private float _startOffset;
    public float StartOffset { 
        get {
            return _startOffset;
        }
        set { 
            _startOffset = value;
            UpdateLine();
        }
    }

    private float _endOffset;
    public float EndOffset {
        get {
            return _endOffset;
        }
        set { 
            _endOffset = value;
            UpdateLine();
        }
    }

    float _progress;
    public float Progress {
        get { return _progress; }
        set {
            _progress = value;
            if (isPlanetaryLink)
            {
                var tiledSprite = sprite as tk2dTiledSprite;
                var dim = tiledSprite.dimensions;
                dim.y = linkLength * value;
                tiledSprite.dimensions = dim;
            }
            else
            {
                sprite.scaleY = linkLength * value;
                sprite.scaleX = origSpriteScaleX * (flipLink ? -1 : 1);
            }
        }
    }

    /// <summary>
    /// A zero duration sets Progress at once instead of starting a tween.
    /// </summary>
    public void TweenProgress(float targVal, float duration, GoEaseType easeType)
    {
        if (duration == 0)
        {
            Progress = targVal;
            return;
        }
        Go.to(this, duration, new GoTweenConfig().floatProp("Progress", targVal).setEaseType(easeType));
    }

    public void SetStatus(bool locked, bool instant)
    {
    }
}
