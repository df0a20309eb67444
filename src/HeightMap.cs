/*
 * Caches terrain heights in a static grid sampled every step units across the map rectangle
 * published by MinimapScreener, so a height query becomes an array lookup rather than a raycast.
 * Rebuild fills the grid by raycasting down at every sample point, and LoadFromTexture fills it by
 * decoding a grayscale texture. One of them must run before any lookup, because the bounds and the
 * grid live in shared static fields. The SaveMapToTexture overloads encode the grid back into a
 * texture using the same minimum and maximum heights, and RaycastHeight prefers a live raycast and
 * falls back to the grid.
 */
using UnityEngine;

public class HeightMap
{
    /// <summary>
    /// Grid spacing in world units, so a 50 by 40 map gives 501 by 401 samples.
    /// </summary>
    public const float step = 0.1f;
    public const float rayRadius = 1f;

    /// <summary>
    /// Start-up extremes that the first recorded hit replaces.
    /// </summary>
    static float maxH = -100000;
    static float minH = 100000;

    static float[,] heightMap;
    static int tabWidth;
    static int tabHeight;

    static Vector2 leftBot;
    static Vector2 mapSize;
    static Vector2 rightTop;


    public static float GetHeight(Vector3 pos)
    {
		// A point on or outside the edges returns its input height unchanged.
		if (pos.x >= rightTop.x || pos.x <= leftBot.x || pos.z >= rightTop.y || pos.z <= leftBot.y)
		{
			return pos.y;
		}
		
		// Truncates to the lower cell, so a point 1.25 units from the left edge falls in column
		// 12.
		int w = (int) ((pos.x - leftBot.x) / step);
		int h = (int) ((pos.z - leftBot.y) / step);

        if (w < 0 || h < 0 || w >= tabWidth || h >= tabHeight)
        {
            return pos.y;
        }
		return heightMap[w, h];
    }

	public static Vector3 CalcPositionWithHeight(Vector3 pos)
	{
		pos.y = GetHeight(pos);
		return pos;
	}

	/// <summary>
	/// Same lookup, but a point on or outside the edges or the grid returns 0.
	/// </summary>
	public static float GetHeight(float x, float z)
	{
		if (x >= rightTop.x || x <= leftBot.x || z >= rightTop.y || z <= leftBot.y)
		{
			return 0f;
		}
		
		int w = (int)((x - leftBot.x) / step);
		int h = (int)((z - leftBot.y) / step);
		if (w < 0 || h < 0 || w >= tabWidth || h >= tabHeight)
		{
			return 0f;
		}
		return heightMap[w, h];
	}

    public static float RaycastHeight(Vector3 pos)
    {
        // Raises the ray's start to at least the highest recorded height. Unlike Rebuild, this ray
        // uses no layer mask, and a miss falls back to the grid.
        pos.y = Mathf.Max(pos.y, maxH);

        RaycastHit hit;
        
        bool hitted = Physics.Raycast(pos, Vector3.down, out hit, float.PositiveInfinity);

        

        return hitted ? hit.point.y : GetHeight(pos);
    }

    /// <summary>
    /// Raycasts straight down from maxHeight at every grid point against mask, storing the hit
    /// height plus 0.01 and tracking the lowest and highest hits.
    /// </summary>
    public static void Rebuild(LayerMask mask, float maxHeight)
    {
        maxH = -100000;
        minH = 100000;

		leftBot = MinimapScreener.instance.mapLeftBot;
		mapSize = MinimapScreener.instance.mapSize;
		rightTop = mapSize + leftBot;

		tabWidth = (int)(mapSize.x / step) + 1;
		tabHeight = (int)(mapSize.y / step) + 1;

        heightMap = new float[tabWidth, tabHeight];

        // Walks columns along x and rows along z, resetting z to the bottom edge after each
        // column.
        Vector3 pos = new Vector3(leftBot.x, maxHeight, leftBot.y);

        for (int w = 0; w < tabWidth; w++)
        {
            for (int h = 0; h < tabHeight; h++)
            {
                RaycastHit hit;
                if (Physics.Raycast(new Ray(pos, Vector3.down), out hit, float.PositiveInfinity, mask))
                {
                    heightMap[w, h] = hit.point.y + 0.01f;

                    if (minH > hit.point.y)
                        minH = hit.point.y;
                    if (maxH < hit.point.y)
                        maxH = hit.point.y;
                }
                else
                {
                    // A miss is marked very low, then the second pass clamps it to the lowest hit,
                    // so holes read as the lowest terrain.
                    heightMap[w, h] = -10000;
                }

                pos.z += step;
            }
            pos.x += step;
            pos.z = leftBot.y;
        }

        for (int w = 0; w < tabWidth; w++)
        {
            for (int h = 0; h < tabHeight; h++)
			{
				if (heightMap[w, h] < minH)
				{
                    heightMap[w, h] = minH;
				}

            }
        }
    }

    /// <summary>
    /// Decodes the red channel linearly between minHeight and maxHeight; with -2 and 8, a red of
    /// 0.5 gives 3. A size mismatch only logs a warning, and the grid takes the texture's size.
    /// </summary>
    public static void LoadFromTexture(Texture2D tex, float minHeight, float maxHeight)
    {
        maxH = maxHeight;
        minH = minHeight;

		leftBot = MinimapScreener.instance.mapLeftBot;
		mapSize = MinimapScreener.instance.mapSize;
		rightTop = mapSize + leftBot;

		tabWidth = tex.width;
		tabHeight = tex.height;

		if ((int)(mapSize.x / step) + 1 != tabWidth)
		{
			Debug.LogWarning("Heightmap texture has bad width for this map");
		}
		if ((int)(mapSize.y / step) + 1 != tabHeight)
		{
			Debug.LogWarning("Heightmap texture has bad height for this map");
		}

        heightMap = new float[tabWidth, tabHeight];
		float h = maxH - minH;
		

        for (int w = 0; w < tabWidth; w++)
        {
            for (int d = 0; d < tabHeight; d++)
            {
                heightMap[w, d] = tex.GetPixel(w, d).r * h + minH;
            }
        }
    }

    public static Texture2D SaveMapToTexture()
    {
        Texture2D tex = new Texture2D(tabWidth, tabHeight, TextureFormat.RGBA32, false);

        Color col = Color.black;

        float h = maxH - minH;

        Debug.Log("Max height " + maxH + "   Min height " + minH);

        for (int w = 0; w < tabWidth; w++)
        {
            for (int d = 0; d < tabHeight; d++)
            {
                // Normalizes each height to the range 0 to 1 as gray; a height below minH is
                // written as pure red.
                float val = (heightMap[w, d] - minH) / h;
				if (val < 0)
				{
					col.r = 1;
					col.g = col.b = 0;
				}
				else
				{
					col.r = col.g = col.b = val;	
				}

                tex.SetPixel(w, d, col);
            }
        }

        tex.Apply();

        return tex;
    }

    /// <summary>
    /// Scales grid coordinates into a texture of the given size by flooring: cell 250 of 501 mapped
    /// into 256 pixels lands on pixel 127. When several cells share a pixel, the last one written
    /// stays.
    /// </summary>
    public static Texture2D SaveMapToTexture(int width, int height, TextureFormat format, bool mipmaps)
    {
        Texture2D tex = new Texture2D(width, height, format, mipmaps);

        Color col = Color.black;

        float h = maxH - minH;

        for (int w = 0; w < tabWidth; w++)
        {
            for (int d = 0; d < tabHeight; d++)
            {
                float val = (heightMap[w, d] - minH) / h;
                if (val < 0)
                {
                    col.r = 1;
                    col.g = col.b = 0;
                }
                else
                {
                    col.r = col.g = col.b = val;
                }

                tex.SetPixel(Mathf.FloorToInt(w / (float)tabWidth * width),
                                Mathf.FloorToInt(d / (float)tabHeight * height), col);
            }
        }

        tex.Apply();

        return tex;
    }

    /// <summary>
    /// Debug aid that places a cube at each whole unit across the map, at the grid height. The
    /// first row and column lie on the edge, where GetHeight(x, z) returns 0.
    /// </summary>
    public static void CreatePrimitiveHeightMap()
    {
		for (float w = leftBot.x; w < rightTop.x; w++)
        {
			for (float d = leftBot.y; d < rightTop.y; d++)
            {
                Vector3 pos = new Vector3(w, GetHeight(w, d), d);
                GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
                go.transform.position = pos;
            }
        }
    }

    #region Property wrappers

    public static float MaxH
    {
        get { return HeightMap.maxH; }
    }

    public static float MinH
    {
        get { return HeightMap.minH; }
    }

    public static Vector2 LeftBot
    {
        get { return leftBot; }
    }

    public static Vector2 RightTop
    {
		get { return rightTop; }
    }

	public static Vector2 MapSize
	{
		get { return mapSize; }
	}

    #endregion
}
