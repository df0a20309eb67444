/*
 * Applies a replacement shader, keyed on a tag, to this object's camera at start, optionally
 * enabling depth textures first.
 */
using UnityEngine;

public class CameraShaderReplacement : MonoBehaviour {

	public bool renderToDepthTexture = false;
	public Shader shaderToReplace;
	public string tagToReplace = "RenderType";

	void Start()
	{
		if (renderToDepthTexture)
			camera.depthTextureMode = DepthTextureMode.Depth;
		Reset();
	}

	public void Reset()
	{
		camera.SetReplacementShader(shaderToReplace, tagToReplace);
	}
}
