/*
 * Drives a displacement shader: all of its inputs are scaled by one factor, the inverse of the
 * object's rotation is passed in, and the base post effect then draws it.
 */
using UnityEngine;

public class DisplacementPostEffect : PostEffect {

	static ShaderPropertyName SHADERPROP_intensity = new ShaderPropertyName("intensity");
	static ShaderPropertyName SHADERPROP_rotMatrix = new ShaderPropertyName("rotMatrix");

	public float darkenFactor;
	
	[Range(0,1)]
	public float scaler=1;
	public float intensity = 0.1f;

	public float Scaler{get{return scaler;} set{scaler = value; }}

	public override void Render(RenderTexture screenTexture){
		// Packs (intensity*scaler, darkenFactor*scaler, scaler, 0); for example, scaler 0.5 and
		// intensity 0.1 give an x of 0.05.
		material.SetVector(SHADERPROP_intensity, new Vector4(intensity*scaler,darkenFactor*scaler,scaler,0));
		// Uses only the rotation, with position and scale dropped, then inverts it.
		Matrix4x4 matrix = Matrix4x4.TRS (Vector3.zero, xform.rotation, Vector3.one).inverse;
		material.SetMatrix(SHADERPROP_rotMatrix, matrix);
		base.Render(screenTexture);
	}
}
