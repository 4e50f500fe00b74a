using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base class for ad provider implementations. In unity a provider.
/// This will hold some basic logic :)
/// </summary>
public abstract class AAdProvider : MonoBehaviour, IAdProvider
{
    /// <summary>
    /// Set by RaiseLoadFinished and cleared by RaiseAdFinished. ShowAd only proceeds while it is
    /// true.
    /// </summary>
    protected bool isAdLoaded;
    protected string output;

    public AdType LoadedType { get; protected set; }

    public bool HasLoadedAd { get { return isAdLoaded; } }

    /// <summary>
    /// Both events start with an empty handler, so they can be invoked without a null check until
    /// Dispose clears them.
    /// </summary>
    public event Action<IAdProvider, bool> OnAdLoadFinished = (a, b) => { };
    public event Action<IAdProvider, AdAction> OnAdFinished = (a, b) => { };

    /// <summary>
    /// An unsupported type still ends in a load-finished callback with false, so listeners get an
    /// answer either way.
    /// </summary>
    public void LoadAd(AdType type)
    {
        if (IsSupportedAdType(type))
        {
            Debug.Log(GetType() + " load " + type);
            Load(type);
        }
        else
        {
            RaiseLoadFinished(false);
        }
    }

    public void ShowAd()
    {

        // Callers should check HasLoadedAd first, because this throws when nothing is loaded.
        if (isAdLoaded)
        {
            Debug.Log(GetType() + " show ");
            Show();
        }
        else
        {
            throw new Exception("No ad has been loaded!");
        }
    }

    public bool IsSupportedAdType(AdType type)
    {
        return GetSupportedAdTypes().Contains(type);
    }

    /// <summary>
    /// Call this when a ad has loaded or load has failed for a causen
    /// </summary>
    /// <param name="status">True if an ad was loaded successfully.</param>
    public void RaiseLoadFinished(bool status)
    {
        // The flag is set before the event is raised, so a handler that calls ShowAd sees the new
        // state.
        isAdLoaded = status;
        if (OnAdLoadFinished != null)
        {
            OnAdLoadFinished(this, status);
        }
    }

    /// <summary>
    /// Raises the ad finished event. Call when a ad is closed, clicked or completed.
    /// </summary>
    /// <param name="action">Action that triggered the raise.</param>
    public void RaiseAdFinished(AdAction action)
    {
        Debug.Log(GetType() + " ad finished: " + action);
        output = GetType() + " ad finished: " + action;
        // Clearing the flag means each shown ad needs a fresh LoadAd before it can be shown again.
        isAdLoaded = false;
        OnAdFinished(this, action);
    }



    /// <summary>
    /// Get all ad types that a given implementation supports.
    /// </summary>
    /// <returns>The supported ad types.</returns>
    public abstract AdType[] GetSupportedAdTypes();

    /// <summary>
    /// Handle loading of a ad type.
    /// 
    /// </summary>
    /// <param name="type">Type.</param>
    protected abstract void Load(AdType type);

    /// <summary>
    /// Handle show an ad. Is called when a load has been completed
    /// </summary>
    protected abstract void Show();

    public virtual void Init()
    {
    }

    /// <summary>
    /// Dispose this ads and free memory
    /// </summary>
    public virtual void Dispose()
    {
        OnAdLoadFinished = null;
        OnAdFinished = null;
    }


    void OnGUI()
    {
    }
}
