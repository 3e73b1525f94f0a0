/*
 * Draws its own mesh with its own material as one post effect. It registers with the camera
 * singleton while enabled and removes itself when disabled. Awake fills in any missing component
 * references. If the shader is unsupported, Awake disables the effect and Init never runs. The
 * camera later calls Render with the screen texture.
 */
using UnityEngine;


public class PostEffect : MonoBehaviour {

	static ShaderPropertyName SHADERPROP_MainTex = new ShaderPropertyName("_MainTex");

	[System.NonSerialized]
	public MeshRenderer meshRenderer;
	[System.NonSerialized]
	public MeshFilter meshFilter;
	[System.NonSerialized]
	public Material material;
	[System.NonSerialized]
	public Mesh mesh;

	[System.NonSerialized]
	public Transform xform;

	public int renderOrder;

	public bool needsScreenTexture = true;


	void Awake() {
		EnsureReferences();

		if (!Check()) {
			enabled = false;
			return;
		}
		
		Init();
	}

	void OnEnable(){
		if(PostEffectsCamera.instance != null){
			PostEffectsCamera.instance.AddEffect(this);
		}
	}

	void OnDisable(){
		if(PostEffectsCamera.instance != null){
			PostEffectsCamera.instance.RemoveEffect(this);
		}
	}

	protected virtual void Init () {
		
	}

	public bool Check () {
		if(!material.shader.isSupported){
			Debug.Log("PostEffect "+name+" is not supported.", this);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Fills only the fields that are still null, so references set beforehand are kept.
	/// </summary>
	public void EnsureReferences () {
		if (xform == null)
			xform = transform;
		if (meshRenderer == null)
			meshRenderer = GetComponent<MeshRenderer>();
		if (meshFilter == null)
			meshFilter = GetComponent<MeshFilter>();
		// This is the shared material, so property changes here reach every renderer that shares
		// it.
		if (material == null)
			material = meshRenderer.sharedMaterial;
		if (mesh == null)
			mesh = meshFilter.sharedMesh;
	}

	public virtual void Render(RenderTexture screenTexture){
		if(needsScreenTexture){
			material.SetTexture(SHADERPROP_MainTex, screenTexture);
		}
		// Binds the first shader pass before the immediate-mode draw at this object's transform.
		material.SetPass(0);
		Graphics.DrawMeshNow(mesh, xform.localToWorldMatrix);
	}
}
