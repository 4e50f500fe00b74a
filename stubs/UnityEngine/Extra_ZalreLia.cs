// Stand-in for Unity: members needed by the studio's plugin set (ZalreLia).
using System;

namespace UnityEngine
{
    /// <summary>An asset bundle; none are built here, so a bundle holds no asset and LoadAsset finds nothing.</summary>
    public partial class AssetBundle : Object
    {
        public Object LoadAsset(string name, Type type) { return null; }
    }
}
