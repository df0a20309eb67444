/*
 * Sets up its camera to capture paths into a ring of render textures. It publishes the captured
 * world rectangle and the first texture as shader globals, then adds a post-process overlay
 * material and a tag-based replacement shader. It also uploads height-map data, and finally passes
 * the texture array to CameraRenderTargetSwapAndSet, which changes the camera's target every
 * frame.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraPathCapture : MonoBehaviour {

	public RenderTexture[] renderTextures;
	public string globalPropertyNameForRenderTex = "_TextureToAdd";
	public string pathCapturePropertyName = "_PathCaptureTex";
	public string pathCapturePropertyNamePosInfo = "_PathCaptureParams";
	
	Vector3 leftBot;
	Vector3 rightTop;
	Camera cam;
	Texture2D heightMap;

	public float overHeightMapFeetLimit = 0.5f;

	void Start()
	{
		cam = camera;

		// Viewport corners (0,0) and (1,1) give the world extent. Only x and z are used below, so
		// the capture area is a horizontal rectangle.
		leftBot = cam.ViewportToWorldPoint(Vector3.zero);
		rightTop = cam.ViewportToWorldPoint(Vector3.one);

		// Packed as origin x, origin z, width, depth. For example, corners at (-10,_,-5) and
		// (10,_,5) give (-10,-5,20,10).
		Shader.SetGlobalVector(pathCapturePropertyNamePosInfo, new Vector4(leftBot.x, leftBot.z,rightTop.x-leftBot.x,rightTop.z-leftBot.z));
		// renderTextures needs at least one element, or this index throws.
		Shader.SetGlobalTexture (pathCapturePropertyName, renderTextures[0]);

		CameraPostprocess pp = gameObject.AddComponent<CameraPostprocess>();
		pp.mat = new Material(Shader.Find("Galmetec/FXSpecial/AddTexturePPOverlayColor"));
		pp.mat.SetColor("_Overlay", new Color(0,0,0, 1f/255f)); // 1 / 255 is minimum number, which can be stored in byte (swap colors/fade back)

		CameraShaderReplacement csr = gameObject.AddComponent<CameraShaderReplacement>();
		csr.shaderToReplace = Shader.Find("Galmetec/Replacement/ReplacementToRenderPath");
		csr.tagToReplace = "ReplacementType";

		Shader.SetGlobalFloat("_OverHeightMapFeetLimit", overHeightMapFeetLimit);
		heightMap = HeightMap.SaveMapToTexture(256, 256, TextureFormat.RGB24, false);

		Shader.SetGlobalVector("_HeightMapPosParams", new Vector4( HeightMap.LeftBot.x,  HeightMap.LeftBot.y, HeightMap.MapSize.x,  HeightMap.MapSize.y ) );
		Shader.SetGlobalVector("_HeightMapMinRangeY", new Vector4( HeightMap.MinH,  HeightMap.MaxH  -  HeightMap.MinH, 0,0) );

		CameraRenderTargetSwapAndSet cswap = gameObject.AddComponent<CameraRenderTargetSwapAndSet>();
		cswap.renderTextures = renderTextures;
		cswap.globalPropertyTexName = globalPropertyNameForRenderTex;
	}

}
