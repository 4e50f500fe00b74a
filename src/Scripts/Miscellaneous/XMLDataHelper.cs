/*
 * Downloads an XML file from containerUrl plus fileName and hands the raw response to a callback.
 * Names without ".xml" skip the request and yield string.Empty, which ConfigDataManager treats as
 * no data.
 */
using System.Collections;
using UnityEngine;

public class XMLDataHelper
{
    public delegate void XMLCallback(string xmlData);

    public static IEnumerator getXMLData(XMLCallback call, string fileName, string containerUrl)
    {
        // A substring test, so any name containing ".xml" passes, even when it is not the final
        // extension.
        if (fileName != null && fileName.Length > 0 && fileName.Contains(".xml"))
        {
            WWW www = new WWW(containerUrl + fileName);
            yield return www;
            while (!www.isDone) yield return null;
            // The callback runs once the request is done, with the downloaded response text.
            call(www.data);
            
            www.Dispose();
            www = null;
            Resources.UnloadUnusedAssets();
        }
        else
        {
            call(string.Empty);
        }

    }
}
