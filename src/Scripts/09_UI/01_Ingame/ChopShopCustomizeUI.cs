/*
 * Shows the buy and description panels for the CarDecal on the menu wheel's current button. Start
 * reads the first decal, and Update polls the wheel every frame, repainting only when the selected
 * decal has changed.
 */
using UnityEngine;

public class ChopShopCustomizeUI : MonoBehaviour
{
    [System.Serializable]
    public class UI
    {
        public MenuWheel menuWheel;

        public UILabel decalBonusLabel;
        public UILabel decalPriceLabel;

        public GameObject buyWindow;
        public GameObject decalDescriptionWindow;
    }
    public UI ui = new UI();

	public string cashFormat = "${0:n0}";
	public string goldFormat = "G{0:n0}";

	public CarDecal selectedDecal;

	void Start()
	{
		selectedDecal = ui.menuWheel.currentButton.GetComponent<CarDecal>();
		refreshUI();
	}

	private void refreshUI()
	{
		// A negative price hides the buy window; zero or more shows it with the cash-formatted
		// price.
		if(selectedDecal.price < 0)
		{
			ui.buyWindow.SetActive(false);
		}
		else
		{
			ui.buyWindow.SetActive(true);
			ui.decalPriceLabel.text = string.Format(cashFormat,selectedDecal.price);
		}

		// In the same way, a negative bonus hides the description window.
		if(selectedDecal.bonus < 0)
		{
			ui.decalDescriptionWindow.SetActive(false);
		}
		else
		{
			ui.decalDescriptionWindow.SetActive(true);
			ui.decalBonusLabel.text = string.Format(cashFormat,selectedDecal.bonus);
		}
	}


	void Update()
	{
        if(!Application.isPlaying)
            return;

		// Inactive objects skip this check, so a change made while hidden is picked up on the
		// first active frame.
		if(gameObject.activeInHierarchy && ui.menuWheel.currentButton.GetComponent<CarDecal>() != selectedDecal)
		{
			selectedDecal = ui.menuWheel.currentButton.GetComponent<CarDecal>();
			refreshUI();
		}
	}

}
