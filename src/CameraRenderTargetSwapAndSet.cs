/*
 * Each frame, publishes one texture of the ring as a global and moves the camera's target to the
 * next texture.
 */
using UnityEngine;

public class CameraRenderTargetSwapAndSet : MonoBehaviour {
	
	public RenderTexture[] renderTextures;
	public string globalPropertyTexName;

	int lastTexId  = 0;

	Camera cam;

	void Start()
	{
		cam = camera;
	}

	void Update () {

		Shader.SetGlobalTexture (globalPropertyTexName, renderTextures[lastTexId]);
		// With three textures the index goes 0,1,2,0, so shaders read the texture the camera
		// rendered into the frame before.
		lastTexId = (lastTexId + 1) % renderTextures.Length;
		
		cam.targetTexture = renderTextures[lastTexId];
	}
}
