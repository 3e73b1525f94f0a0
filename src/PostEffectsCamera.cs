/*
 * Manages post effects on the camera side. While any registered effect is active and enabled, the
 * main camera renders into an offscreen texture and this camera draws each active effect in render
 * order. Effects register themselves through the static instance. In play mode, a coroutine
 * rebuilds the active list every frame and switches the whole system on or off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof (Camera))]
[ExecuteInEditMode]
public class PostEffectsCamera: PostEffectsBase
{	
	public static PostEffectsCamera instance;

	Camera cam;
	bool systemActive;

	public Camera mainCamera;
	public RenderTexture renderTexture;


	public List<PostEffect> effects = new List<PostEffect>();
	List<PostEffect> activeEffects = new List<PostEffect>();

	void Awake()
	{
		cam = GetComponent<Camera>();
		instance = this;

		if(Application.isPlaying)
			StartCoroutine(CheckEffects());
	}

	IEnumerator CheckEffects(){
		// Forced, so this component, its camera and the main camera's target start off together,
		// whatever systemActive held.
		SetSystemEnabled(false, true);
		while(true){
			UpdateActiveEffects();
			SetSystemEnabled(activeEffects.Count > 0);
			yield return null;
		}
	}

	void UpdateActiveEffects(){
		activeEffects.Clear();
		for (int i = 0; i < effects.Count; i++) {
			PostEffect effect = effects[i];
			if(effect.isActiveAndEnabled){
				activeEffects.Add(effect);
			}
		}
	}

	void OnDestroy(){
		instance = null;
	}

	public void AddEffect(PostEffect effect){
		// Don't add the fx if it's not going to render
		if(!effect.Check()){
			return;
		}

		if(!effects.Contains(effect)){
			bool inserted = false;
			// find a place to insert the effect according to the render order
			for (int i = 0; i < effects.Count; i++) {
				// Inserts before the first higher renderOrder, so equal orders keep arrival order.
				// With orders 1 and 3, a new 2 lands at index 1 and a new 3 goes at the end.
				if(effects[i].renderOrder > effect.renderOrder){
					effects.Insert(i, effect);
					inserted = true;
					break;
				}
			}
			if(!inserted){
				effects.Add(effect);
			}
		}
	}

	public void RemoveEffect(PostEffect effect){
		effects.Remove(effect);
	}
	
	void OnEnable(){
		// Sized to the main camera's pixels, with a 16-bit depth buffer and half-float colour.
		renderTexture = new RenderTexture(mainCamera.pixelWidth,mainCamera.pixelHeight,16, RenderTextureFormat.ARGBHalf);
		 renderTexture.filterMode = FilterMode.Point;
	}
	
	void OnDisable(){
		if(renderTexture != null){
			renderTexture.Release();
			SetSystemEnabled(false, false);
			renderTexture = null;
		}
	}
	
	public void SetSystemEnabled(bool val, bool force=false){
		if(systemActive == val && !force)
			return;
		systemActive = val;
		enabled = val;
		cam.enabled = val;

		mainCamera.targetTexture = val ? renderTexture : null;
	}
	
	public override bool CheckResources ()
	{
		CheckSupport (false);
		
		if (!isSupported)
			ReportAutoDisable ();
		return isSupported;
	}

	void OnPreRender(){
 


     	RenderTexture rt = null;
            Graphics.Blit(renderTexture, rt);

			if (CheckResources()==false)
				return;

			RenderEffects (renderTexture);
	}
	
	void RenderEffects (RenderTexture sourceTex)
	{
		// Draws in list order, which is ascending renderOrder.
		for(int i = 0; i < activeEffects.Count; i++){
			activeEffects[i].Render(sourceTex);
		}
	}
}
