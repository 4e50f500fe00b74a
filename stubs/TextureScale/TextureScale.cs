// Stand-in for the community TextureScale helper as the game calls it: resizes a readable texture in place,
// each new pixel blended bilinearly from the four nearest source pixels.
using UnityEngine;

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] src = tex.GetPixels();
		int w = tex.width, h = tex.height;
		Color[] dst = new Color[newWidth * newHeight];
		float rx = newWidth > 1 ? (w - 1f) / (newWidth - 1f) : 0f;
		float ry = newHeight > 1 ? (h - 1f) / (newHeight - 1f) : 0f;
		for (int y = 0; y < newHeight; y++)
		{
			float sy = y * ry;
			int y0 = (int)sy, y1 = Mathf.Min(y0 + 1, h - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float sx = x * rx;
				int x0 = (int)sx, x1 = Mathf.Min(x0 + 1, w - 1);
				Color top = Color.Lerp(src[y1 * w + x0], src[y1 * w + x1], sx - x0);
				Color bottom = Color.Lerp(src[y0 * w + x0], src[y0 * w + x1], sx - x0);
				dst[y * newWidth + x] = Color.Lerp(bottom, top, sy - y0);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
