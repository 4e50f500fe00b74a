using System;
using UnityEngine;


public static class AdProviderFactory
{
    /// <summary>
    /// Creates a new subview to this game object and adds correct component to given parent
    /// </summary>
    /// <returns>The managed component</returns>
    /// <param name="type">Type.</param>
    /// <param name="parent">Parent.</param>
    public static IAdProvider CreateProvider(AdProviders type, Transform parent)
    {
        // The child is named after the enum value, for example "UNITY_ADS".
        var newGameObject = new GameObject(type.ToString());
        newGameObject.transform.parent = parent;

        switch (type)
        {
            case AdProviders.EDITOR_DUMMY: return newGameObject.AddComponent<AdProviderDummy>();
            case AdProviders.UNITY_ADS: return newGameObject.AddComponent<UnityAdsProvider>();
            // Unhandled values log an error and return null, so callers must check the result.
            default:
                Debug.LogError(type + " not implemented!");
                return null;
        }

    }
}
