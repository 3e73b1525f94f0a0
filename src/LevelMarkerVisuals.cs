/*
 * Drives the look and input response of one level-select marker from a single open value, which
 * SetStatus and the press, release and hover handlers all tween. The OpenValue setter reshapes the
 * outer ring, inner sprite and label alpha, then asks the marker to refresh its links. Hidden and
 * Locked statuses close the marker and disable its collider, and all other statuses open it. An
 * Unlocked marker pulses its scale in Update, starting at once for an instant change or after
 * OnDoneProgressionTween for a timed one. A click within the sensitivity distance of the press
 * position locks out further input and starts the level.
 */
using UnityEngine;
using System.Collections;

public class LevelMarkerVisuals : MonoBehaviour
{
	public LevelMarker.Status status;
	public LevelMarker marker;

	public Collider _collider;
	public tk2dUIItem uiItem; 

	public tk2dTextMesh label;
	public CircleGeometryGenerator outerRing;
	public tk2dBaseSprite innerSprite;
	public Mesh unlockedRingMesh;
	public Mesh lockedRingMesh;

	public LevelMarkerVisualSettings settings;

	Tweener openValueTween;

	public int buttonSortOrder;
	public int textSortOrder;

	void Awake()
	{
		openValueTween = new Tweener(this);

		uiItem.OnHoverOver += OnHoverOver;
		uiItem.OnHoverOut += OnHoverOut;

		label.SortingOrder = textSortOrder;
		innerSprite.SortingOrder = buttonSortOrder;
	}

	GoTween tween;

	/// <summary>
	/// Stops the pulse and destroys any running status tween first, so two status tweens never
	/// drive OpenValue together. A duration of zero or less applies the value at once.
	/// </summary>
	public void SetStatus(LevelMarker.Status status, float duration = 1f, GoEaseType easeType = GoEaseType.ExpoOut)
	{
		SetFlash (false);

		if (tween != null)
		{
			tween.destroy ();
			tween = null;
		}

		this.status = status;

		float desiredOpenValue = 0f;

		if ((status == LevelMarker.Status.Hidden) || (status == LevelMarker.Status.Locked))
		{
			desiredOpenValue = 0f;
			_collider.enabled = false;
		}else{
			desiredOpenValue = 1f;
			_collider.enabled = true;

			// Only an instant Unlocked change pulses here; a timed change waits for
			// OnDoneProgressionTween.
			if ((status == LevelMarker.Status.Unlocked) && (duration <= 0f))
			{
				SetFlash ();
			}
		} 

		if (duration <= 0f)
		{
			OpenValue = desiredOpenValue;
		}else{
			tween = Go.to(this, duration, new GoTweenConfig()
				.floatProp("OpenValue", desiredOpenValue)
				.setEaseType(easeType));
		}

	}

	public void PlanetHide()
	{
		innerSprite.scale = Vector3.zero;
	}

	public void PlanetReveal()
	{
		innerSprite.TweenScale(settings.innerClosedScale, settings.planetRevealTween.duration, settings.planetRevealTween.easeType);
		this.SFXTrigger (LevelSelectAudioLibrary.instance.newPlanetNodeReveal);
	}

	private float _openValue = 0f;
	public float OpenValue { 
		set{
			_openValue = value;

			// Values up to 1 are shaped by the curve. Larger values pass straight through, and the
			// unclamped lerps in UpdateOpenValue extend the ring and sprite past their open size.
			UpdateOpenValue( (value <= 1f) ? settings.openValueCurve.Evaluate(value) : value );
			marker.UpdateLinkVisuals();
		}
		get{ 
			return _openValue;
		}
	}

	public float OuterRadius {get{
			if (outerRing != null)
			{
				// Midpoint of the ring band: a radius of 10 and an innerRadius of 8 give 10 - 1 =
				// 9.
				return (outerRing.radius) - (outerRing.radius - outerRing.innerRadius) * 0.5f;
			}else{
				return 0f;
			}
	}}


	void UpdateOpenValue(float val)
	{

		if(outerRing != null)
		{
			outerRing.baseColor = outerRing.color = Color.Lerp (InactiveColor, settings.ringOpenColor, val);
			outerRing.innerRadius = Mathf.LerpUnclamped (settings.ringClosedRadius, settings.ringOpenRadius, val);

			outerRing.radius = outerRing.innerRadius + settings.ringWidth;

			// When fully closed, a prebuilt locked mesh replaces generation, with the planet's own
			// mesh preferred. At exactly 1 the unlocked mesh is used. Any other value regenerates
			// the geometry on every call.
			if ((val <= 0f) && (lockedRingMesh != null))
			{
				if ((marker.planet != null) && (marker.planet.lockedRingMesh != null))
				{
					outerRing.GetComponent<MeshFilter>().sharedMesh = marker.planet.lockedRingMesh;
				}else{
					outerRing.GetComponent<MeshFilter>().sharedMesh = lockedRingMesh;
				}
			}else if ((val == 1f) && (unlockedRingMesh != null))
			{
				outerRing.GetComponent<MeshFilter>().sharedMesh = unlockedRingMesh;
			}else{
				outerRing.Generate();
			}
		}

		if (marker.planet != null)
		{
			innerSprite.color = Color.Lerp (marker.planet.inactiveLineColor, Color.white, val);
		}

		innerSprite.scale = Vector3.LerpUnclamped(settings.innerClosedScale, settings.innerOpenScale, val);

		label.Alpha = settings.labelAlphaCurveOne.Evaluate(val);
		label.Alpha2 = settings.labelAlphaCurveTwo.Evaluate (val);
	}

	public void OnDoneProgressionTween()
	{
		if (status == LevelMarker.Status.Unlocked)
		{
			SetFlash ();
		}
	}


	public bool isPulsing;
	float pulseActivateTime;

	void SetFlash(bool val = true)
	{
		isPulsing = val;

		if (val)
		{
			pulseActivateTime = Time.time;
		}else{
			// Turning the pulse off puts the scale back to one, since Update stops writing it.
			transform.localScale = Vector3.one;
		}
	}

	void Update()
	{
		if (isPulsing)
		{
			// The pulse fades in over half a second. At 0.25 s scalingInVal is 0.5, so the scale
			// sits halfway between 1 and the sine value.
			float scalingInVal = Mathf.Clamp01 ((Time.time - pulseActivateTime) / 0.5f);

			float scaleVal = Mathf.Lerp (1f, settings.pulseSineWave.GetValue ((Time.time - pulseActivateTime) ), scalingInVal);

			transform.localScale = new Vector3 (scaleVal, scaleVal, scaleVal);
		}
	}

	public Color InactiveColor{ get {
			if ((marker != null) && (marker.planet != null))
			{
				return marker.planet.inactiveLineColor;
			}else{
				return settings.defaultInactiveColor;
			}
	}}

	public float LabelAlpha{ set{
			label.Alpha = value;
			label.Alpha2 = value;
	} get{ return label.Alpha;}}

	public void OnPress(tk2dUIItem item)
	{
		if (clicked)
		{
			return;
		}

		// The press position is kept so OnClick can tell a tap from a drag.
		pressLoc = item.Touch.position;

		openValueTween.TweenFloat ("OpenValue", settings.pressValue, settings.pressTween);
		this.SFXTrigger (LevelSelectAudioLibrary.instance.levelButtonPress);
	}

	public void OnRelease()
	{
		if (clicked)
		{
			return;
		}

		openValueTween.TweenFloat ("OpenValue", 1f, settings.releaseTween);
		this.SFXTrigger (LevelSelectAudioLibrary.instance.levelButtonRelease);
	}

	Vector2 pressLoc;

	bool clicked;

	public void OnClick(tk2dUIItem item)
	{
		// A touch that has moved at least the sensitivity distance since the press counts as a
		// drag and is ignored.
		if ((item.Touch.position - pressLoc).magnitude >= Globals.instance.levelSelectClickSensitivity)
		{
			return;
		}

		if (clicked)
		{
			return;
		}

		// This flag is never cleared here, so after one click every press, release and hover
		// handler on this marker returns early.
		clicked = true;

		this.SFXTrigger (LevelSelectAudioLibrary.instance.levelButtonRelease);

		StartCoroutine (ClickSequence ());
	}

	IEnumerator ClickSequence()
	{
		LevelSelectController.instance.AllowInput (false, true, true);

		// The flag is cleared directly rather than through SetFlash, so the scale is not reset to
		// one before the click tween starts from the current pulse scale.
		isPulsing = false;
		Go.to (transform, settings.clickTween.duration, Go.GetConfig.scale (settings.clickValue, false).setEaseType (settings.clickTween.easeType));

		LevelSelectController.instance.PlayLevel (marker);
		yield return null;
	}

	GoTween hoverTween;

	void OnHoverOver()
	{
		if (clicked)
		{
			return;
		}

		openValueTween.TweenFloat ("OpenValue", settings.hoverValue, settings.hoverTween);
		this.SFXTrigger (LevelSelectAudioLibrary.instance.levelButtonHoverOver);
	}

	void OnHoverOut()
	{
		if (clicked)
		{
			return;
		}

		// While the marker is still held, the press value stays, and OnRelease later restores 1.
		if (!uiItem.IsPressed)
		{
			openValueTween.TweenFloat ("OpenValue", 1f, settings.hoverTween);
		}

		this.SFXTrigger (LevelSelectAudioLibrary.instance.levelButtonHoverOut);
	}
}
