/// <summary>The chat channel a pager message came from (ChatServerHandler's global and clan chats).</summary>
public enum Channel
{
	Global,
	Clan
}
