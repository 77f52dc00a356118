/*
 * Image effect that passes _Strength to shaders as a global float and blits each camera image
 * through the effect's material.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/GreyScale")]
public class GreyScale : UnityStandardAssets.ImageEffects.ImageEffectBase
{
	public float _Strength = 1f;

	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		Shader.SetGlobalFloat("_Strength", _Strength);
		Graphics.Blit (source, destination, material);
	}
}
