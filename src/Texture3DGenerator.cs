/*
 * Holds a list of textures and an output name; Generate returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class Texture3DGenerator: MonoBehaviour {
	public List<Texture2D> textures;
	[MultilineAttribute]
	public string outTextureName = "MixedTexture";
	
	public Texture2D Generate()
	{
		return null;
	}
}
