using UnityEngine;

public class SelectedColorPostEffect : MonoBehaviour
{
	public Shader shader;
	private Material material;

	/// <summary>
	/// Disabled and Progress are static, so every instance of the effect shares them.
	/// </summary>
	public static bool Disabled;
	public static float Progress = 0;

	#region MonoBehaviour Functions
	void Awake()
	{
	}

	void Start()
	{
		// Disable the image effect if the shader can't
		// run on the users graphics card
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			Disabled = true;
			return;
		}
		if (!shader || !shader.isSupported)
		{
			enabled = false;
			Disabled = true;
			return;
		}

		if (material == null)
		{
			material = new Material(shader);
			material.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	// Called by the camera to apply the image effect
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// Progress is clamped to 0..1 before the shader reads it as _progress.
		Progress = Mathf.Clamp01(Progress);
		material.SetFloat("_progress", Progress);
		Graphics.Blit(source, destination, material);
	}

	#endregion
}
