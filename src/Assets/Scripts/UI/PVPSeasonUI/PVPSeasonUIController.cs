/*
 * Shows the tier selector and its prompt while no season runs and the info panel once one does,
 * checked again on enable and after the selector starts a season.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class PVPSeasonUIController : MonoBehaviour 
{
	public PVPTierSelector tierSelector;
	public GameObject	info;
	public UILabel chooseATierLbl;

	private void OnEnable()
	{
		checkSwitchView();
	}
	public void checkSwitchView()
	{
		tierSelector.isActive		= !PVPSeasonManager.Singleton.isSeasonActive;
		info.SetActive(PVPSeasonManager.Singleton.isSeasonActive);

		chooseATierLbl.gameObject.SetActive(!PVPSeasonManager.Singleton.isSeasonActive);


	}

}
