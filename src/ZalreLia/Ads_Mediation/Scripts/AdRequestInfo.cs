using System.Collections.Generic;
using ZalreLia.Utilities;

namespace ZalreLia.AdMediation {
    public class AdRequestInfo {
        public AdRequestInfo(AdType adType, string placement, RequestType requestType) {
            AdTypeEnum = adType;
            PlacementKey = placement;
            AdRequestType = requestType;
        }

        public string PlacementKey { get; private set; }
        public AdType AdTypeEnum { get; private set; }
        public RequestType AdRequestType { get; private set; }

        // Reward reported when a rewarded video was watched
        public string Currency { get; set; }
        public int Quantity { get; set; }

        public bool IsVGPRequested { get; set; }
        public bool IsRequestFailed { get; set; }
        public bool IsRequestSuccessfull { get; set; }
        public bool ShouldReleaseReward { get; set; }

        public override string ToString() {
            Dictionary<string, object> retDict = new Dictionary<string, object>();
            retDict.Add("PlacementKey", PlacementKey);
            retDict.Add("AdType", AdTypeEnum.ToString());
            retDict.Add("RequestType", AdRequestType.ToString());
            retDict.Add("Currency", Currency);
            retDict.Add("Quantity", Quantity);
            retDict.Add("IsRequestFailed", IsRequestFailed);
            retDict.Add("IsRequestSuccessfull", IsRequestSuccessfull);
            retDict.Add("ShouldReleaseReward", ShouldReleaseReward);
            return Json.Serialize(retDict);
        }
    }
}
