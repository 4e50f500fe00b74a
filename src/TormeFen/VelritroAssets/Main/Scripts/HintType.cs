// Where a hint is shown: nowhere, during a race, or in the garage (HintManager.CheckHints.showIn, CheckHintsEvent).
public enum HintType
{
	None,
	InGame,
	Garage
}
