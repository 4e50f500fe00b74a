/// <summary>How a shown ad ended (or that it started showing): reported by ad providers and ad actions.</summary>
public enum AdAction
{
    DID_SHOW,
    DISMISSED,
    CLICKED,
    REWARD_COMPLETED,
    FAILED
}
