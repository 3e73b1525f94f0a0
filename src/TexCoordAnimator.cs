/*
 * Scrolls a texture by writing its _ST vector (unit tiling, offset = animSpeed × time) on the
 * renderer's shared material each frame. With modulo, each offset component is wrapped with %.
 * Because the shared material asset is changed, OnDestroy restores zero offset.
 */
using UnityEngine;

public class TexCoordAnimator : MonoBehaviour 
{
	Material material;
	public Vector2 animSpeed;
	int texPropID;
	public string texName = "_MainTex";
	public bool modulo = true;

	void Awake()
	{
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		
		if(renderer == null)
			return;
			
		material = renderer.sharedMaterial;
		
		if(material == null)
			enabled = false;
			
		texPropID = Shader.PropertyToID(texName + "_ST");
	}
	
	// Update is called once per frame
	void Update () 
	{
		float time = Time.time;
		Vector2 offset = animSpeed * time;
		
		if(modulo)
		{
			offset.x %= 1f;
			offset.y %= 1f;
		}
		
		material.SetVector(texPropID, new Vector4(1f, 1f, offset.x, offset.y));
	}

	void OnDestroy()
	{
		if(material != null)
			material.SetVector(texPropID, new Vector4(1f, 1f, 0f, 0f));
	}
}
