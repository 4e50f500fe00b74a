/// <summary>
/// Ranks in a clan, highest first; a member's access level (ClanServerHandler userAccess, 1..3) is rank + 1,
/// as ClanMemberDefinition.accessLevels names them.
/// </summary>
public enum ClanRank
{
	Leader,
	StreetSoldier,
	Member
}
