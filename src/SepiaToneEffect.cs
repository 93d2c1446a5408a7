using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the tone shows without entering Play mode.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Color Adjustments/Sepia Tone")]
public class SepiaToneEffect : ImageEffectBase
{
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// applies the sepia toning on a RenderTexture
		Graphics.Blit (source, destination, material);
	}
}
