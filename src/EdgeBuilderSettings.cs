using UnityEngine;

[System.Serializable]
public class EdgeBuilderSettings{

	//how wide each line is
	public float lineSize = 1f;
	//offset the line up and down (-1 to 1 for no overlap on its own line) can overlap with extra thick lines
	public float offset = 0.0f;

	//how much of an end cap is added to a line (in length)
	public float endCapSize = 1f;
	//whether or not to add an end cap
	public bool hasEndCaps = true;

	/*passed into the shader with each vertex
	these are only applied if the vertex is on the edge of the mesh, inbetween the defined edges is fine
	r = x position, 0 is outer left, 1 is outer right,
	g = y position, 0 is lower bound, 1 is upper bound,
	b = front end cap when 1, remember to set uv for the size of your portion of the mesh
	a = back end cap when 1, remember to set uv for the size of your portion of the mesh
	*/
	public Color32 defaultColor = Color.white;
	
	public float innerOffset = 1.0f;
	public float outerOffset = 1.0f;

	/**
	 * Which corner type should be used for calcualte the corners
	 */
	public EdgeBuilder.CornerType cornerType;

	/**
	 * Whether or not to use a different corner type for the inner angles
	 */
	public bool hasInnerCorners;

	/**
	 * The type of corner to use for inner corner, if there is one
	 */
	public EdgeBuilder.CornerType innerCornerType;

	/**
	 * Whether to use a wide corner, or break mid-way (for rounded corners)
	 */
	public bool wideCorners;

	/**
	 * Amount in radians to break up roundedCorners
	 */
	public float roundedCornerStepSize = 0.4f;

	/**
	 * Material used on rendering edges
	 */
	public Material material;

	/**
	 * New rendering algorithm
	 */
	public bool newRenderer;

	public System.Func<Vector2, Vector2> UVFunction;
	public System.Func<bool, bool, Vector2, Vector2, Color32> ColorFunction;

	/// <summary>
	/// Falls back to cornerType when no separate inner type is set.
	/// </summary>
	public EdgeBuilder.CornerType InnerCornerType{
		get{
			return hasInnerCorners ? innerCornerType : cornerType;
		}
	}
}
