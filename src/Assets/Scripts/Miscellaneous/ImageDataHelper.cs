/*
 * Downloads a PNG from GameManager.Singleton.imageContainerUrl plus a file name and reports it
 * through a callback. The callback runs once: with the texture on success, or with null when the
 * request fails or the name is null, empty or lacks ".png".
 */
using System.Collections;
using UnityEngine;

public class ImageDataHelper
{
    public delegate void TextureCallback(Texture2D texture);

    public static IEnumerator getTexture2DProfileImage(TextureCallback calc, string fileName)
    {
        if (fileName != null && fileName.Length > 0 && fileName.Contains(".png"))
        {
            WWW www = new WWW(GameManager.Singleton.imageContainerUrl + fileName);
            yield return www;
            while (!www.isDone) yield return null;
            // A null or empty error string counts as success.
            if (www.error == string.Empty || www.error == null)
            {
                calc(www.texture);

                Object.DestroyImmediate(www.texture);
            }
            else
            {
                calc(null);
            }

            www.Dispose();
            www = null;
            // Releases assets that are no longer referenced once the request is disposed.
            Resources.UnloadUnusedAssets();
        }
        else
        {
            calc(null);
        }

    }
}
