/*
 * Wraps one ad zone of the Fuse SDK and its current in-app purchase offer. FuseZone forwards
 * preload, show and offer queries to FuseSDK using the androidId value. While enabled, it
 * subscribes its handlers to the SDK's static events and re-raises each one as a game event that
 * carries itself. Because those events are static, every enabled zone raises its own event for
 * every SDK callback. IAPOfferData copies an SDK offer, parses its JSON Metadata into a dictionary
 * and can serialise itself back to JSON.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FuseMisc;
using LitJson;
using UnityEngine;

[Serializable]
public class FuseZone
{
    public class IAPOfferData
    {
        public string ProductId;
        public float ProductPrice;
        public string ItemName;
        public int ItemAmount;
        public DateTime StartTime;
        public DateTime EndTime;
        public string Metadata = String.Empty;
        public Dictionary<string, object> objectMetadata = new Dictionary<string, object>();

        public bool isDiscount {
            get { return objectMetadata.ContainsKey("discount"); }
        }

        public string discountProductId {
            // Appends the discount text to the product id, so ProductId "gems" with discount "20"
            // gives "gems20"; the cast expects the discount value to be a string.
            get { return isDiscount ? ProductId + (string)objectMetadata["discount"] : ProductId; }
        }

        public string discountInPercent {
            get { return isDiscount ? ((string)objectMetadata["discount"]) : String.Empty; }
        }

        public bool containsProductId(string _productID)
        {
            // An empty argument never matches, so the default offer from init(), whose ProductId
            // is empty, matches no id.
            return (_productID == ProductId && _productID != String.Empty);
        }

        public override string ToString()
        {
            JSONObject rootJo = new JSONObject(JSONObject.Type.OBJECT);
            JSONObject iapOfferInfoJO = new JSONObject(JSONObject.Type.OBJECT);
            iapOfferInfoJO.AddField("ProductId", ProductId);
            iapOfferInfoJO.AddField("ProductPrice", ProductPrice);
            iapOfferInfoJO.AddField("ItemName", ItemName);
            iapOfferInfoJO.AddField("ItemAmount", ItemAmount);
            // Times are written as whole seconds since the Unix epoch, and the cast drops
            // fractions, so a time 90.7 s after the epoch becomes 90.
            iapOfferInfoJO.AddField("StartTime", (long)(StartTime - DateTime.UnixEpoch).TotalSeconds);
            iapOfferInfoJO.AddField("EndTime", (long)(EndTime - DateTime.UnixEpoch).TotalSeconds);
            // Metadata is sent as Base64 of its UTF-8 bytes, so any JSON inside it travels as a
            // plain string value.
            iapOfferInfoJO.AddField("Metadata", Convert.ToBase64String(Encoding.UTF8.GetBytes(Metadata)));

            rootJo.AddField("IAPOfferInfo", iapOfferInfoJO);
            return rootJo.ToString();
        }

        public void init(IAPOfferInfo iapOfferInfo)
        {
            ProductId = iapOfferInfo.ProductId;
            ProductPrice = iapOfferInfo.ProductPrice;
            ItemName = iapOfferInfo.ItemName;
            ItemAmount = iapOfferInfo.ItemAmount;
            StartTime = iapOfferInfo.StartTime;
            EndTime = iapOfferInfo.EndTime;
            Metadata = iapOfferInfo.Metadata;
            // Null metadata becomes empty so the check below and the ToString encoding never see
            // null.
            if (Metadata == null)
                Metadata = String.Empty;
            // Non-empty metadata must be a JSON object for LitJson to map it into the dictionary;
            // empty metadata gets a fresh dictionary, so isDiscount is false.
            if (Metadata != String.Empty)
                objectMetadata = JsonMapper.ToObject<Dictionary<string, object>> (Metadata);
            else
                objectMetadata = new Dictionary<string, object>(); // empty dictionary
        }

        public void init()
        {
            ProductId = String.Empty;
            ProductPrice = 0f;
            ItemName = "Default";
            ItemAmount = 0;
            StartTime = DateTime.UtcNow;
            EndTime = DateTime.UtcNow;
            Metadata = String.Empty;
            objectMetadata = new Dictionary<string, object>();
        }
    }

    /// <summary>
    /// Shared by all zones; raised on each enable and lowered only when disable finds the zone
    /// active.
    /// </summary>
    public static int count;

    public string name;
    public string id;
    public string androidId;
    private bool _isActive;
    public IAPOfferData iapOfferData = new IAPOfferData();

    public FuseZone()
    {
    }

    public string getId()
    {
        // Every SDK call in this class goes through here, so zones are addressed by androidId
        // rather than id.
        return androidId;
    }

    public void preloadAd()
    {
        FuseSDK.PreloadAdForZoneID(getId());
    }

    public bool hasIAPOffer()
    {          
        bool value = FuseSDK.ZoneHasIAPOffer(getId());
        Debug.Log("FuseSDK.ZoneHasIAPOffer(" + getId() + "); value = " + value);
        return value;
    }

    public void GetIAPOfferInfoForZone()
    {
    }

    public void showAd()
    {
        Debug.LogError("showAd:" + toString());

        FuseSDK.ShowAdForZoneID(getId(), null);
    }

    public void enable()
    {
        // The zone receives SDK callbacks from here until disable removes the handlers.
        count++;
        _isActive = true;

        FuseSDK.AdAvailabilityResponse += FuseSDK_AdAvailabilityResponse;

        FuseSDK.AdWillClose += FuseSDK_AdWillClose;
        FuseSDK.AdFailedToDisplay += FuseSDK_AdFailedToDisplay;

        FuseSDK.AdDidShow += FuseSDK_AdDidShow;

        FuseSDK.RewardedAdCompletedWithObject += FuseSDK_RewardedAdCompletedWithObject;
        FuseSDK.IAPOfferAcceptedWithObject += FuseSDK_IAPOfferAcceptedWithObject;
    }

    public void disable()
    {
        // Returning when inactive keeps count from dropping for a zone that was never enabled and
        // skips removing handlers that were never added.
        if (!_isActive)
            return;
        _isActive = false;
        count--;

        FuseSDK.AdAvailabilityResponse -= FuseSDK_AdAvailabilityResponse;

        FuseSDK.AdWillClose -= FuseSDK_AdWillClose;
        FuseSDK.AdFailedToDisplay -= FuseSDK_AdFailedToDisplay;

        FuseSDK.AdDidShow -= FuseSDK_AdDidShow;

        FuseSDK.RewardedAdCompletedWithObject -= FuseSDK_RewardedAdCompletedWithObject;
        FuseSDK.IAPOfferAcceptedWithObject -= FuseSDK_IAPOfferAcceptedWithObject;
    }

    private void FuseSDK_IAPOfferAcceptedWithObject(IAPOfferInfo iapOfferInfo)
    {
        Events.instance.Raise(new FuseIAPOfferAcceptedWithObjectEvent(this, iapOfferInfo));
    }

    private void FuseSDK_AdDidShow(int networkId, int mediaType)
    {
        Events.instance.Raise(new FuseAdDidShowEvent(this, networkId, mediaType));
    }

    private void FuseSDK_RewardedAdCompletedWithObject (RewardedInfo rewardInfo)
    {
        Events.instance.Raise(new FuseRewardedAdCompletedWithObjectEvent(this, rewardInfo));
    }

    private void FuseSDK_AdAvailabilityResponse(bool adAvailable, FuseError error)
    {
        // The game event is raised for both outcomes; only an unavailable ad is also logged as an
        // error.
        Events.instance.Raise(new FuseAdAvailabilityResponseEvent(this, adAvailable, error));
        if (!adAvailable)
            Debug.LogError("FUSE: AdAvailabilityResponse ERORR: " + error);
    }

    private void FuseSDK_AdWillClose()
    {
        Events.instance.Raise(new FuseAdWillCloseEvent(this));
        Debug.Log("FUSE: Ad will close");
    }

    private void FuseSDK_AdFailedToDisplay()
    {
        Events.instance.Raise(new FuseAdFailedToDisplayEvent(this));
        Debug.LogError("FuseSDK_AdFailedToDisplay ");
    }

    public string toString()
    {
        // Used in log output; name "main" with androidId "123" gives Zone(main,123).
        return "Zone(" + name + "," + getId() + ")";
    }
}
