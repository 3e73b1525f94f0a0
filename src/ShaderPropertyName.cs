/*
 * Converts a shader property name to its int ID, calling Shader.PropertyToID while value is -1,
 * which is what the constructor sets.
 */
using UnityEngine;

public struct ShaderPropertyName {
	private string rawName;
	public int value;

	public static implicit operator int(ShaderPropertyName spn) {
		if(spn.value == -1) {
			spn.value = Shader.PropertyToID(spn.rawName);
		}
		return spn.value;
	}

	public ShaderPropertyName(string rawName) {
		this.rawName = rawName;
		this.value = -1;
	}
}
