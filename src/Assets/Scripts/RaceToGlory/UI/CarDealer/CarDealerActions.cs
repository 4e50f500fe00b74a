/*
 * Inspector-set car dealer behaviour: a chosen trigger (click, hover, press, release, start,
 * enable, disable, or shortly after enable) runs one chosen action against the scene's
 * CarDealerManager. Actions page through cars, buy with cash or gold, check prices, switch between
 * dealer and owned-car modes, and toggle UI groups. The paging and buying actions end in
 * CheckPurchased, which redraws the price labels and flips the show/hide groups and select buttons
 * by whether the current car is owned. The manager is looked up in both OnEnable and Start,
 * because OnEnable runs before Start.
 */
using UnityEngine;
using System;
using System.Collections;

public class CarDealerActions : MonoBehaviour
{
		private CarDealerManager carDealerManager;
		public Trigger trigger;
		public Action action;
    
		/// <summary>
		/// Shown by showHideUis. CheckPurchased instead shows these objects only while the current
		/// car is not owned.
		/// </summary>
		public GameObject[] showUIs;
		/// <summary>
		/// The reverse group: showHideUis hides these objects, and CheckPurchased shows them only
		/// for an owned car.
		/// </summary>
		public GameObject[] hideUIs;
    
		public UILabel cashButtonPriceLabel;
		public UILabel goldButtonPriceLabel;

		public GameObject goldDiscountUI;
		public UISprite goldButtonBg;
		public Color goldButtonColorNormal;
		public Color goldButtonColorDiscount;

		/// <summary>
		/// CheckPurchased shows at most one of these two buttons, and neither of them for an
		/// unowned car.
		/// </summary>
		public GameObject selectButton;
		public GameObject SelectedButton;

		public UIButton btnNext;
		public UIButton btnPreview;

		#region Trigger Events
			void OnHover (bool isOver)
			{
					// Runs the action on entering for OnMouseOver and on leaving for OnMouseOut.
					if (enabled) {
							if ((isOver && trigger == Trigger.OnMouseOver)
								|| (!isOver && trigger == Trigger.OnMouseOut)) {
									actions ();					
							}
			}
	}

	void OnPress (bool isPressed)
	{	
			if (enabled) {
					// Runs the action on press for OnPress and on release for OnRelease.
					if ((isPressed && trigger == Trigger.OnPress)
							|| (!isPressed && trigger == Trigger.OnRelease)) {
							actions ();
					}
			} 
	}

	void OnClick ()
	{
			if (enabled) {
					if (trigger == Trigger.OnClick) {
							actions ();
					}
			}
	}

	void Start ()
	{
		carDealerManager = FindObjectOfType<CarDealerManager> ();
		
		if (enabled) {
			if (trigger == Trigger.OnStart) {
				actions ();
			}
		}
	}

		void OnEnable ()
		{
				// On first activation OnEnable runs before Start, so the manager must be found
				// here for enable-time actions.
				if (carDealerManager == null) {
						carDealerManager = FindObjectOfType<CarDealerManager> ();
				}
				if (trigger == Trigger.OnEnable) {
						actions ();
				} else if (trigger == Trigger.AfterEnable) {
						StartCoroutine (AfterEnable ());   
				}
		}
    
		IEnumerator AfterEnable ()
		{
				// Defers the action to a later frame instead of running it inside this enable
				// call.
				yield return new WaitForSeconds (0.01f);
				actions ();
		}

	void OnDisable ()
	{
		if(trigger == Trigger.OnDisable){
			actions();
		}
	}



	#endregion

	void actions ()
	{
		switch (action) {
		case Action.NextCar:
			carDealerManager.next ();
			CheckPurchased ();
			break;
		case Action.PreviewCar:
			carDealerManager.back ();
			CheckPurchased ();
			break;
		case Action.BuyWithCash:
			// When cash is short, the resource dialog is shown with the car's cash price. The
			// purchase, selection and redraw then run only in the dialog's callback, with
			// buyWithCash given false there and true when cash suffices.
			if(!carDealerManager.hasEnoughCash){
				ResourceDialog.Singleton.showConfirm(Currency.Cash, carDealerManager.getCarPrice.cash, delegate{
					carDealerManager.buyWithCash(false);
					carDealerManager.updateSelectedCar();
					CheckPurchased ();
				});
			}else{
				carDealerManager.buyWithCash(true);
				carDealerManager.updateSelectedCar();
				CheckPurchased ();
			}
			break;
		case Action.BuyWithGold:
			carDealerManager.buyWithGold ();
			carDealerManager.updateSelectedCar();
			CheckPurchased ();
			break;
		case Action.CheckGold:
			// When gold is short, an out-of-resource event is raised and nothing else happens.
			// Only otherwise does this case write the gold price and toggle the groups; CheckCash
			// always does both.
			if(!carDealerManager.hasEnoughGold){
				Events.instance.Raise (new OutOfResourceEvent (Currency.Gold));
			}else{
				if(goldButtonPriceLabel != null){
					goldButtonPriceLabel.text = "G" + carDealerManager.getCarPrice.gold;
				}
				showHideUis();
			}
			break;
		case Action.CheckCash:
			if(cashButtonPriceLabel != null){
				cashButtonPriceLabel.text = "$" + carDealerManager.getCarPrice.cash;
			}
				showHideUis ();
			break;
		case Action.ShowHideUI:
			showHideUis ();
			break;
		case Action.CheckCarPurchased:
			CheckPurchased ();
			break;
		case Action.SelectCar:
			carDealerManager.updateSelectedCar();
			break;
		case Action.ShowSelectedCar:
			carDealerManager.showSelectedCar ();
			break;
		case Action.SwitchToDealer:
			// Only changes the manager's mode; no redraw follows here.
			carDealerManager.show = CarDealerManager.Show.Dealer;
			break;
		case Action.SwitchToMyCars:
			carDealerManager.show = CarDealerManager.Show.MyCars;
			carDealerManager.showSelectedCar();
			break;
		case Action.checkButtonSelectionState:
			// Only this case checks for a missing manager before using it.
			if (carDealerManager == null)
				{
						return;
				}

				checkButtonSelectionState();

			break;
		}
	}

		/// <summary>
		/// Enables both paging buttons in dealer mode. In owned-car mode it enables them only when
		/// more than one car is owned: for example, a single owned car disables both buttons.
		/// </summary>
		public void checkButtonSelectionState ()
		{
				if (carDealerManager.show == CarDealerManager.Show.MyCars) {
						Debug.Log (carDealerManager.purchasedCarsCount);

						if (carDealerManager.purchasedCarsCount > 1) {
								btnNext.isEnabled = true;
								btnPreview.isEnabled = true;
						} else {
								btnNext.isEnabled = false;
								btnPreview.isEnabled = false;			
						}
				} else {
						btnNext.isEnabled = true;
						btnPreview.isEnabled = true;
				}
		}

	/// <summary>
	/// Hides first and then shows, so an object listed in both groups ends up shown.
	/// </summary>
	void showHideUis ()
	{
		foreach (GameObject go in hideUIs) {
			go.SetActive (false);
		}
		
		foreach (GameObject go in showUIs) {
			go.SetActive (true);
		}
	}
	
	/// <summary>
	/// Writes the current car's cash and gold prices with $ and G prefixes, and resets the gold
	/// button background to its normal color.
	/// </summary>
	void refreshLabels ()
	{	
		Price price = carDealerManager.getCarPrice;
		if(cashButtonPriceLabel != null){
			cashButtonPriceLabel.text = "$" + price.cash;
		}
		if(goldButtonPriceLabel != null){
			goldButtonPriceLabel.text = "G" + price.gold;
		}
		if(goldButtonBg != null){
			goldButtonBg.color = goldButtonColorNormal;
		}
	}

	/// <summary>
	/// Returns silently without a manager. For an owned car, showUIs are hidden and hideUIs shown,
	/// and Selected replaces Select if it is the selected car. For an unowned car the groups are
	/// reversed and both select buttons are hidden.
	/// </summary>
	void CheckPurchased ()
	{	
		if (carDealerManager == null)
		{
				return;
		}
		
		refreshLabels ();

		bool purchased = carDealerManager.isCarPurchased ();
		
		foreach (GameObject go in showUIs) {
			go.SetActive (!purchased);
		}
		
		foreach (GameObject go in hideUIs) {
			go.SetActive (purchased);
		}

		if(purchased){
			if(carDealerManager.isCarSelected()){
				selectButton.SetActive(false);
				SelectedButton.SetActive(true);
			}else{
				selectButton.SetActive(true);
				SelectedButton.SetActive(false);
			}
		}else{
			selectButton.SetActive(false);
			SelectedButton.SetActive(false);
		}
	}


	public enum Action
	{
		NextCar,
		PreviewCar,
		BuyWithCash,
		BuyWithGold,
		CheckGold,
		CheckCash,
		ShowHideUI,
		CheckCarPurchased,
		SelectCar,
		ShowSelectedCar,
		SwitchToDealer,
		SwitchToMyCars ,
		checkButtonSelectionState
	}
	
	
	/// <summary>
	/// AfterEnable runs the action through a coroutine after OnEnable rather than inside it.
	/// </summary>
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnStart,
		OnEnable,
		OnDisable,
		AfterEnable
	}

}
