/*
 * Shows a marker sprite at a touch point that scales in on Activate and out on Deactivate, and
 * switches to invalidColor with a warning object when marked invalid.
 */
using UnityEngine;

public class TouchVisuals : MonoBehaviour 
{
	public tk2dSprite sprite;
	[System.NonSerialized] public Vector3 originalScale;
	[System.NonSerialized] public Color validColor = Color.white;

	public Color invalidColor = new Color(0.9058824f, 0.2705882f, 0.2705882f, 1f);

	public bool isActivated;

	public SuperSimpleTweenSettings activateTween;
	public SuperSimpleTweenSettings deactivateTween;

	public GameObject invalidWarning;

	void Awake()
	{
		// The field is NonSerialized, so the sprite's own colour read here replaces the default
		// white.
		validColor = sprite.color;
		originalScale = sprite.scale;
		if (invalidWarning != null)
		{
			invalidWarning.SetActive (false);
		}
	}

	public float Scale
	{
		get
		{
			return sprite.scale.x;
		}
		set
		{
			sprite.scale = new Vector3 (value, value, value);
		}
	}

	public void Activate(Vector3 position, bool tween = true)
	{
		// Repeat calls are ignored while active, so after that the position changes only through
		// UpdatePosition.
		if (isActivated)
		{
			return;
		}
		isActivated = true;
		SetIsValid (true, 0); //to make sure invalidWarning is off

		sprite.gameObject.SetActive (true);
		UpdatePosition (position);
		Go.killAllTweensWithTarget (sprite);
		// Without tween the marker is shown at its original scale straight away.
		sprite.scale = Vector3.zero;
		if (tween)
		{
			sprite.TweenScale (originalScale, activateTween.duration, activateTween.easeType);
		}
		else
		{
			sprite.scale = originalScale;
		}
	}

	public void Deactivate()
	{
		if (!isActivated)
		{
			return;
		}
		
		isActivated = false;
		Go.killAllTweensWithTarget (sprite);
		sprite.TweenScale (0, deactivateTween.duration, deactivateTween.easeType);
		if (invalidWarning != null)
		{
			invalidWarning.SetActive (false);
		}
	}

	public void UpdatePosition(Vector3 worldPos)
	{
		sprite.transform.position = worldPos;
	}

	bool _isValid = true;

	public bool IsValid
	{
		get
		{
			return _isValid;
		}
		set
		{
			// The setter goes through SetIsValid, which also updates the colour and the warning
			// object.
			SetIsValid (value, 1);
		}
	}

	public void SetIsValid(bool isValid, float timeScaler = 1)
	{
		_isValid = isValid;
		if (isValid)
		{
			//isValid
			sprite.color = validColor;
		}
		else
		{
			sprite.color = invalidColor;
		}

		if (invalidWarning != null)
		{
			// The warning is shown exactly while the marker is invalid.
			invalidWarning.SetActive (!isValid);
		}
	}
}
