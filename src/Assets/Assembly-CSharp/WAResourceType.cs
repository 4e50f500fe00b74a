// The player resource a web API resource update changes (WAResourceUpdateInfo.resourceType); the names are
// those of WAPlayerData's resource fields.
public enum WAResourceType
{
	Cash,
	Gold,
	ResearchPoints
}
