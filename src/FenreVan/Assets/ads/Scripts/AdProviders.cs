/// <summary>The ad providers AdProviderFactory can make.</summary>
public enum AdProviders
{
    EDITOR_DUMMY,
    UNITY_ADS
}
