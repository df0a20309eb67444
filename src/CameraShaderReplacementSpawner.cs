/*
 * Builds a child camera that copies a source camera, renders into renderTarget, and uses a
 * tag-based replacement shader through CameraShaderReplacement.
 */
using UnityEngine;

public class CameraShaderReplacementSpawner : MonoBehaviour {

	public bool renderToDepthTexture = false;
	public Shader shaderToReplace;
	public RenderTexture renderTarget;
	public string tagToReplace = "RenderType";

	public GameObject SpawnForCamera(Camera cam)
	{
		GameObject go = new GameObject(cam.name + "_Replacement_" + tagToReplace);

		Camera ncam = go.AddComponent<Camera>();
		// CopyFrom runs first so that the copied settings cannot overwrite the new target texture.
		ncam.CopyFrom(cam);
		ncam.targetTexture = renderTarget;

		// Zero local offset and identity rotation keep the child aligned with the source camera as
		// it moves.
		go.transform.parent = cam.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;

		CameraShaderReplacement csr = go.AddComponent<CameraShaderReplacement>();
		csr.shaderToReplace = shaderToReplace;
		csr.tagToReplace = tagToReplace;
		csr.renderToDepthTexture = renderToDepthTexture;

		return go;
	}
}
