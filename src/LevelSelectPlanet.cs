/*
 * Shows or hides one level select planet's inner content by tweening a single visibility value
 * between 0 and 1, while a cover mesh fades the opposite way. Awake gathers PlanetObjectAnchor
 * children and the LevelMarkers under markerContainer, and caches the cover's shared material. The
 * planet starts hidden with the cover on. Changes flow from ShowPlanet to TweenPlanetVisibility,
 * then through the PlanetObjectVisibility setter into UpdateVisibility, which moves each anchor
 * and sets the cover alpha. A short tap asks LevelSelectController to zoom to the planet.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LevelSelectPlanet : MonoBehaviour
{
	public LevelSelectPlanetConfig config;

	public string planetName = string.Empty;
	public bool isBonus = true;
	
	public float pullCameraZScaler = 1;//this is a stitch; don't use it for new levels, for old levels the designers started with 6 and need them to look right.
	
	public float radius = 8f;
	
	public int id;
	
	public Color inactiveLineColor = Color.white;
	
	//settings of art:
	public GameObject visuals;
	public GameObject coverVisuals;
	public GameObject markerContainer;
	public GameObject linksContainer;
	public Collider planetCollider;
	public bool messWithMaterial = true;
	
	Material planetCoverMaterial;
	public bool hasAchievement = true;
	[NonSerialized] public List<PlanetObjectAnchor> planetObjects = new List<PlanetObjectAnchor>();
	[NonSerialized] public List<LevelMarker> levelMarkers = new List<LevelMarker>();
	
	public AchievementID completeAchievementID;
	
	public Mesh lockedRingMesh;
	
	public TatSoundObject revealSound;
	public TatSoundObject zoomInSound;
	public TatSoundObject zoomOutSound;

	public bool isBeingRevealed;

	static ShaderPropertyName SHADERPROP_Color = new ShaderPropertyName("_Color");
	
	public float objectVisibility = 1f;
	
	Vector2 pressLoc;
	
	void Awake()
	{
		orbit = GetComponent<OrbitPlanet>();
		objectVisibility = 0f;
		coverVisuals.gameObject.SetActive(true);
		this.gameObject.GetComponentsInChildren<PlanetObjectAnchor>(true, planetObjects);
		markerContainer.gameObject.GetComponentsInChildren<LevelMarker>(true, levelMarkers);
		
		planetRenderer = coverVisuals.GetComponent<MeshRenderer>();
		// The shared material is recoloured directly in SetCoverAlpha, so the change reaches every
		// renderer that uses it. OnDestroy therefore puts it back to opaque white.
		planetCoverMaterial = planetRenderer.sharedMaterial;
		isShowing = false;
	}
	
	void OnDestroy()
	{
		planetCoverMaterial.SetColor(SHADERPROP_Color, new Color(1,1,1,1));
	}
	
	public OrbitPlanet orbit;
	
	bool isShowing;
	
	public void ShowPlanet( bool show, float durationScaler = 1f )
	{
		// Calls that repeat the current state are ignored, so the tween and sounds do not restart.
		if (isShowing == show)
		{
			return;
		}
	
		isShowing = show;
		
		if (show)
		{
			// The collider is off while the planet is shown and on while it is hidden, so taps
			// only reach a hidden planet.
			planetCollider.enabled = false;
			TweenPlanetVisibility(1, config.showTween.duration * durationScaler, config.showTween.easeType, null);
			SetInternalsActive(true);
			
			// A durationScaler of 0 makes the change instant, because TweenPlanetVisibility sets
			// the value directly, and it plays no sound.
			if (durationScaler > 0)
			{
				if (isBeingRevealed)
				{
					this.SFXTrigger(revealSound);
				}
				else
				{
					this.SFXTrigger(zoomInSound);
				}
			}
		}
		else
		{
			planetCollider.enabled = true;
			// The links and markers are switched off only when the fade finishes, so they stay
			// visible while fading out.
			TweenPlanetVisibility(0, config.hideTween.duration * durationScaler, config.hideTween.easeType, x => { SetInternalsActive(false); });
			
			if (durationScaler > 0)
			{
				this.SFXTrigger(zoomOutSound);
			}
		}
	}
	
	public void SetInternalsActive( bool val )
	{
		linksContainer.SetActive(val);
		markerContainer.SetActive(val);
	}
	
	public void UpdateVisibility()
	{
		for (int i = 0; i < planetObjects.Count; ++i)
		{
			planetObjects[i].SetPlanetVisibility(objectVisibility);
		}

		// The cover is the inverse of the content: a visibility of 0.25 gives a cover alpha of
		// 0.75.
		SetCoverAlpha( 1.0f - objectVisibility );
	}
	
	public float PlanetObjectVisibility
	{
		get { return objectVisibility; }
		// Tweened by name through GoKit as "PlanetObjectVisibility"; renaming this property breaks
		// TweenPlanetVisibility.
		set { objectVisibility = value; UpdateVisibility(); }
	}
		
	public GoTween tween;
	

	public GoTween TweenPlanetVisibility( float target, float duration, GoEaseType easeType, System.Action<AbstractGoTween> completeFunc )
	{
		// Any running visibility tween is destroyed first, so two tweens never drive the value at
		// once.
		if (tween != null) 
		{ 
			tween.destroy();
		}

		// With a zero or negative duration, the value is set at once and completeFunc receives
		// null instead of a tween.
		if (duration <= 0)
		{
			PlanetObjectVisibility = target;
			if (completeFunc != null)
			{
				completeFunc(null);
			}
		}
		else
		{
			tween = Go.to( this, duration, 
				new GoTweenConfig().floatProp("PlanetObjectVisibility", target).setEaseType(easeType).onComplete(completeFunc) );
		}
		
		return tween;
	}
	
	MeshRenderer planetRenderer;
	
	public void SetCoverAlpha( float val )
	{
		if (coverVisuals == null)
		{
			return;
		}
		
		// At full opacity the solid material is swapped in; below that the faded material is put
		// back on the renderer.
		if (val >= 1 && config.planetCoverSolidMaterial != null && messWithMaterial)
		{
			planetRenderer.sharedMaterial = config.planetCoverSolidMaterial;
		}
		else
		{
			planetRenderer.sharedMaterial = planetCoverMaterial;
			Color startingColor = new Color(1,1,1,val);
			planetCoverMaterial.SetColor(SHADERPROP_Color, startingColor);
		}
		
		// At alpha 0 or below, the cover renderer is switched off entirely rather than drawn fully
		// transparent.
		if (val <= 0)
		{
			planetRenderer.enabled = false;
		}
		else
		{
			planetRenderer.enabled = true;
		}
	}
	
	void OnPress( tk2dUIItem item )
	{
		pressLoc = item.Touch.position;
	}
		
	void OnRelease()
	{
	}
	
	void OnClick( tk2dUIItem item )
	{
		var vectorToRelease = item.Touch.position - pressLoc;
		
		// This uses the same tap-versus-drag test as the mothership.
		if (vectorToRelease.magnitude >= Globals.instance.levelSelectClickSensitivity)
		{
			return;
		}
	
		LevelSelectController.instance.ZoomToPlanet(this);
	}
}
