/*
 * Stores named sprites that share one atlas texture and lets a profile picture overwrite one
 * sprite's region in place. The new picture's texture is first re-canvased to 200×200, centred by
 * cropping or padding. The result is then written into the atlas at the sprite's rect and applied.
 * The last sprite in the array serves as the default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ProfileImageAtlas : MonoBehaviour 
{
    public Texture2D atlas;
    public Sprite[] sprites;

    /// <summary>
    /// Returns the sprite whose name matches, even when the pixel copy throws, since the exception
    /// is only logged. When no name matches, it returns the last sprite. The rect must be 200 by
    /// 200 to match the pixel array passed to SetPixels.
    /// </summary>
    public Sprite replaceSprite(string spriteName, Sprite newSprite)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            if(sprites[i].name == spriteName)
            {
                try
                {

                    Color[] pixels = ResizeCanvas(newSprite.texture, 200, 200);
                    atlas.SetPixels((int)sprites[i].rect.x, (int)sprites[i].rect.y, (int)sprites[i].rect.width, (int)sprites[i].rect.height, pixels);
                    atlas.Apply();
                }
                catch(Exception er)
                {
                    Debug.LogError(er.Message);
                }

                return sprites[i];
            }
        }
        return sprites[sprites.Length - 1];
    }

    public Sprite getDefaultSprite()
    {
        return sprites[sprites.Length - 1];
    }

    //function for re-sizing the texture
    public static Color[] ResizeCanvas(Texture2D texture, int width, int height)
    {
        // Modifies the given texture in place: it resizes it, writes the re-canvased pixels back,
        // and applies. The texture therefore has to be readable.
        var pixels = ResizeCanvas(texture.GetPixels(), texture.width, texture.height, width, height);

        texture.Resize(width, height);
        texture.SetPixels(pixels);
        texture.Apply();

        return pixels;
    }

    private static Color[] ResizeCanvas (IList<Color> pixels, int oldWidth, int oldHeight, int width, int height)
    {
        var newPixels = new Color[width * height];
        // These offsets centre the old image. A 100×100 source in a 200×200 canvas gets offset 50,
        // filling columns 50 to 149 and leaving the rest transparent. A 300-wide source gets
        // offset -50, so it is cropped to source columns 50 to 249.
        int sourceX = (width - oldWidth) / 2;
        int sourceY = (height - oldHeight) / 2;
        for (var y = 0; y < height; y++) {
            int sourceY2 = y - sourceY;
            // Rows above the copied block are skipped. Once past its last source row, the loop
            // stops.
            if (sourceY2 < 0)
                continue;
            if (sourceY2 >= oldHeight)
                break;
            for (var x = 0; x < width; x++) {
                int sourceX2 = x - sourceX;
                if (sourceX2 < 0)
                    continue;
                if (sourceX2 >= oldWidth)
                    break;
                int oldIndex = sourceY2 * oldWidth + sourceX2;
                int newIndex = y * width + x;
                newPixels[newIndex] = pixels [oldIndex];
            }
        }
        return newPixels;
    }
}
