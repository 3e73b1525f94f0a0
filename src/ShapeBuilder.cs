using UnityEngine;

/**
 * Builds a shape game object based based on a ShapeSettings. Used in the ShapeEditor for generating the mesh based on the data given.
 */
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class ShapeBuilder : MonoBehaviour {

	public ShapeGenerator.ShapeSettings settings;

	public bool generatePhysics;
	public bool dynamicSplittable;

	public bool hideInternalObjects;
	
	public int renderLayer;

	public GameObject aaObject;

	public Material baseMaterial;
	public Material antialiasMaterial;
	public float antiAliasAmount = 0.04f;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	public bool splittable = true;
	public PolygonCollider2D polygon;

	private Material[] materialList;

	/// <summary>
	/// The AA object's mesh data is generated after this one's, and only when splittable is set.
	/// </summary>
	void Start(){
		if(splittable){
			GetComponent<SplittableMesh>().GenerateData();
			if(aaObject != null){
				aaObject.GetComponent<SplittableMesh>().GenerateData();
			}
		}
	}
	
}
