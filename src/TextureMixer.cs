/*
 * Builds an RGBA32 texture in which each output channel is a weighted sum of the channels of one
 * source texture. Output size comes from textureR, or from textureG when R has none. Each pixel's
 * position is turned into ratios and sampled bilinearly in every source, so sources of other sizes
 * are resampled; a missing source contributes zero.
 */
using UnityEngine;

public class TextureMixer: MonoBehaviour
{
	
	public TextureToMix textureR;
	public TextureToMix textureG;
	public TextureToMix textureB;
	public TextureToMix textureA;
	[MultilineAttribute]
	public string outTextureName = "MixedTexture";
	
	
	public Texture2D MixTextures()
	{
		// textureR and textureG must not both lack a texture, as one of them sets the size.
		Texture2D output = textureR.texture != null ? new Texture2D(textureR.texture.width, textureR.texture.height, TextureFormat.RGBA32, false):
			new Texture2D(textureG.texture.width, textureG.texture.height, TextureFormat.RGBA32, false);
		output.name = outTextureName;
		
		Color clearColor = new Color(0, 0, 0, 0);
		
		for(int x = 0; x < output.width; x++)
		{
			// Ratios run from 0 to just under 1: width 4 gives 0, 0.25, 0.5 and 0.75.
			float xRatio = (float)x/(float)output.width;
			for(int y = 0; y < output.height; y++)
			{
				Color pixelColor = clearColor;
				float yRatio = (float)y/(float)output.height;
				
				Color colorR = textureR.texture != null ? textureR.texture.GetPixelBilinear(xRatio, yRatio) : clearColor;
				Color colorG = textureG.texture != null ? textureG.texture.GetPixelBilinear(xRatio, yRatio) : clearColor;
				Color colorB = textureB.texture != null ? textureB.texture.GetPixelBilinear(xRatio, yRatio) : clearColor;
				Color colorA = textureA.texture != null ? textureA.texture.GetPixelBilinear(xRatio, yRatio) : clearColor;
				
				pixelColor.r = GetPixelVal(colorR, textureR.takeColor);
				pixelColor.g = GetPixelVal(colorG, textureG.takeColor);
				pixelColor.b = GetPixelVal(colorB, textureB.takeColor);
				pixelColor.a = GetPixelVal(colorA, textureA.takeColor);
				
				output.SetPixel(x, y, pixelColor);
			}
		}
		
		// Uploads the pixels written by SetPixel; without it the texture keeps its old GPU data.
		output.Apply();
		
		return output;
	}
	
	/// <summary>
	/// Weighted dot product of the channels: takeColor (1,0,0,0) copies red, while (0.5,0.5,0,0)
	/// averages red and green.
	/// </summary>
	float GetPixelVal(Color c, Color takeColor)
	{
		return c.r * takeColor.r + c.g * takeColor.g + c.b * takeColor.b + c.a * takeColor.a;
	}
	
	[System.Serializable]
	public class TextureToMix
	{
		public Texture2D texture;
		public Color takeColor;
		
		public TextureToMix()
		{
			// Color.clear makes every weight zero, so the channel stays 0 until takeColor is set.
			takeColor = Color.clear;
		}
		
		public TextureToMix(Texture2D tex, Color takeColor)
		{
			this.takeColor = takeColor;
			this.texture = tex;
		}
	}
}
