/*
 * Keeps a buffer of the player's for-sale high-poly cars and shows one of them as player.car,
 * letting the garage step forward or backward, or jump by name, index or tier. init builds the
 * buffer in Start. It disables each car's scripts except decal ones, then re-enables the visual
 * upgrade script and the Car itself, and activates the saved selection. A switch deactivates the
 * old car, activates the new one, reloads its data and skin, refreshes the top panel and raises
 * CarSelectedEvent. Page and dialog events toggle the car's visibility. In MyCars mode, stepping
 * skips cars not yet purchased.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//--------------------------------------
//	Car containter according to page
//--------------------------------------
public class CarDealerManager : MonoBehaviour {
	
	public enum OptionForPage {ShowCar, HideCar};
	public enum Show {Dealer, MyCars};

	public Player player;
	TopPanel topPanel;
	
	/// <summary>
	/// Decides whether the car is shown or hidden while one of the listed pages is open; on any
	/// other page the car is hidden.
	/// </summary>
	public OptionForPage optionForPage;
	public string[] pages;
	
	public enum OptionForDialog {ShowCar, HideCar};
	/// <summary>
	/// ShowCar shows the car when a listed dialog opens and hides it when that dialog closes;
	/// HideCar does the reverse.
	/// </summary>
	public OptionForDialog optionForDialog;
	public string[] dialogIdList;

	/// <summary>
	/// MyCars makes the stepping helpers skip unpurchased cars; Dealer lets them land on any
	/// buffered car.
	/// </summary>
	public Show show = Show.MyCars;
	public string selectedCarName = "Audi_A1";

	public static CarDealerManager Singleton { get; private set; }

	List<Car> _buffer = new List<Car>();
	public List<Car> Buffer
	{
		get
		{
			return _buffer;
		}
	}


	/// <summary>
	/// Every listener added here is removed in OnDisable, so a disabled manager receives no page or
	/// dialog events.
	/// </summary>
	void OnEnable ()
	{
		Events.instance.AddListener<AfterRedirectEvent>(OnAfterRedirect);
		Events.instance.AddListener<UIShowDialogEvent>(OnShowDialog);
		Events.instance.AddListener<UIHideDialogEvent>(OnHideDialog);
	}
	
	void OnDisable ()
	{
		Events.instance.RemoveListener<AfterRedirectEvent>(OnAfterRedirect);
		Events.instance.RemoveListener<UIShowDialogEvent>(OnShowDialog);
		Events.instance.RemoveListener<UIHideDialogEvent>(OnHideDialog);
	}
	
	/// <summary>
	/// On the dealer page with canSelectNextNotPurchasedCar set, the view then jumps to the first
	/// unpurchased car. A null player.car ends the handler before that jump.
	/// </summary>
	void OnAfterRedirect (AfterRedirectEvent e)
	{
		for(int i = 0; i < pages.Length; i++)
		{
			if(e.page == pages[i])
			{
				bool show = (optionForPage == OptionForPage.ShowCar)? true: false;
				if (player.car == null)
					return;
				player.car.gameObject.SetActive(show);
				if(e.page == "dealer" && e.canSelectNextNotPurchasedCar)
					selectNextNotPurchasedCar();
				return;
			}
		}
		
		if (player.car != null)
			player.car.gameObject.SetActive(false);
	}
	
	void OnShowDialog (UIShowDialogEvent e)
	{
		for(int i = 0; i < dialogIdList.Length; i++)
		{
			if(e.ID == dialogIdList[i])
			{
				bool show = (optionForDialog == OptionForDialog.ShowCar)? true: false;
				if (player.car != null)
					player.car.gameObject.SetActive(show);
				
				return;
			}
		}
	}
	
	void OnHideDialog (UIHideDialogEvent e)
	{
		for(int i = 0; i < dialogIdList.Length; i++)
		{
			if(e.ID == dialogIdList[i])
			{
				bool show = (optionForDialog == OptionForDialog.ShowCar)? true: false;
				if (player.car != null)
					player.car.gameObject.SetActive(!show);
				
				return;
			}
		}
	}

	void Awake()
	{
		Singleton = this;
	}
	void Start()
	{
		init();
	}

	/// <summary>
	/// Buffer order follows holder order, minus holders that are not for sale or have no high-poly
	/// car, so buffer indices need not match holder indices.
	/// </summary>
	void init()
	{
		selectedCarName = getSelectedCar();
		topPanel = TopPanel.Singleton;

		// Set buffer.
		foreach (PlayerCarHolder holder in player.carCollectionInstance.holders)
		{

			if(!holder.isForSale)
				continue;

			Car playerCar = holder.getHighPolyCar;

			if( playerCar == null )
				continue;

			Transform audio = playerCar.transform.FindChild("Audio");

			if( audio )
			{
				audio.gameObject.SetActive(false);
			}
			
			// Turn off the scripts in the prefab.
			MonoBehaviour[] scripts = playerCar.GetComponentsInChildren<MonoBehaviour>();
			// Decal scripts are matched by a substring of the type name, so any type with Decal
			// anywhere in its name stays enabled.
			foreach( MonoBehaviour script in scripts )
			{
				// If not Decal scrip turn off.
				if(!script.GetType().Name.Contains("Decal"))
					script.enabled = false;
			}
			
			// Turn on the upgrade script to get right visual effect.
			CarVisualUpgrade visualUpgrade = playerCar.GetComponent<CarVisualUpgrade>();
			if(visualUpgrade)
				visualUpgrade.enabled = true;
			
			// The Car component is turned back on after the blanket disable above.
			playerCar.enabled = true;
			_buffer.Add(playerCar);
			
			// Turn off all cars.
			if( !playerCar.fullName.Contains(selectedCarName) )
				playerCar.gameObject.SetActive(false);

			//Turn on lastSelected car.
			else
			{
				player.car = playerCar;
				player.car.isPlayerCar = true;

				playerCar.gameObject.SetActive(true);
				
				player.car.setCarSkin();
				
				updateCarName();
			}

		}
	}

	/// <summary>
	/// Re-reads the saved selection and switches to the first buffered car whose full name contains
	/// it. If none matches, the previous car stays deactivated.
	/// </summary>
	public void showSelectedCar()
	{
		if (player.car == null)
			return;

		selectedCarName = getSelectedCar();
		
		player.car.gameObject.SetActive(false);
		player.car.isPlayerCar = false;
		
		for(int i = 0; i < _buffer.Count; i++)
		{
			if (_buffer[i] == null)
				return;
			
			if ( _buffer[i].fullName.Contains(selectedCarName) ) 
			{
				
				player.car = _buffer[i];
				player.car.gameObject.SetActive(true);
				player.car.isPlayerCar = true;
				
				player.car.loadDataFromDB();
				player.car.setCarSkin();
				updateCarName();
				
				break;
			}	
		}	
	}

	public int purchasedCarsCount
	{
		get
		{
			return GameManager.Player.carCollectionInstance.purchasedCarsCount;
		}
	}

	/// <summary>
	/// Needs topPanel, which init sets, and a non-null player.car.
	/// </summary>
	void updateCarName()
	{
		topPanel.CarName = player.car.displayName;
		topPanel.CarTier = player.car.tier.ToString();
		topPanel.CarPerformance = player.car.getHP();
	}

	/// <summary>
	/// Example with 5 cars and player.car at index 4: 4+1=5 and 5%5=0, so the step wraps to the
	/// first car before the purchase skip. IndexOf gives -1 for a car not in the buffer, which also
	/// lands on 0.
	/// </summary>
	public void next()
	{
		player.car.gameObject.SetActive(false);
		player.car.isPlayerCar = false;

		int i = _buffer.IndexOf(player.car);

		i++;
		i %= _buffer.Count;

		i = nexIndexIfCarNotPurchased(i);

		player.car = _buffer[i];		
		player.car.gameObject.SetActive(true);
		player.car.isPlayerCar = true;
		
		player.car.loadDataFromDB();
		player.car.setCarSkin();
		
		selectedCarName = player.car.fullName;
		updateCarName();
		
		Events.instance.Raise(new CarSelectedEvent(player.car));
	}

	/// <summary>
	/// Starts at the named car itself rather than the one after it, then applies the MyCars skip.
	/// The name must match fullName exactly.
	/// </summary>
	public void next(string _selectedCarName)
	{
		player.car.gameObject.SetActive(false);
		player.car.isPlayerCar = false;

		int i = getIndexByName(_selectedCarName);
		i %= _buffer.Count;
		
		i = nexIndexIfCarNotPurchased(i);

		player.car = _buffer[i];		
		player.car.gameObject.SetActive(true);
		player.car.isPlayerCar = true;
		
		player.car.loadDataFromDB();
		player.car.setCarSkin();
		
		selectedCarName = player.car.fullName;
		updateCarName();
		
		Events.instance.Raise(new CarSelectedEvent(player.car));
	}

	/// <summary>
	/// Selects by buffer index with no purchase skip. It also sets CarDealerUI.currentCar and
	/// refreshes that UI at frame end through waitForEndOfFrameNext.
	/// </summary>
	public void next(int index)
	{
		player.car.gameObject.SetActive(false);
		player.car.isPlayerCar = false;
		
		player.car = _buffer[index];
		
		CarDealerUI.Singleton.currentCar = player.car;
		
		player.car.gameObject.SetActive(true);
		player.car.isPlayerCar = true;
		
		player.car.loadDataFromDB();
		player.car.setCarSkin();
		
		selectedCarName = player.car.fullName;
		updateCarName();
		
		Events.instance.Raise(new CarSelectedEvent(player.car));

		StartCoroutine(waitForEndOfFrameNext());
	}

	/// <summary>
	/// Prefers the first purchased car of the tier, then falls back to the first car of the tier at
	/// all. With no car of that tier, it logs an error and returns after the old car has already
	/// been deactivated.
	/// </summary>
	public void next(Car.Tier carTier, bool selectCarIfIsCarPurchased = true)
	{
		player.car.gameObject.SetActive(false);
		player.car.isPlayerCar = false;

		int index = getIndexByTier(carTier, true);

		if(index == -1)
			index = getIndexByTier(carTier);

		if(index == -1)
		{
			Debug.LogError("Failed to find " + carTier.ToString() + " car");
			return;
		}
		
		player.car = _buffer[index];
		
		CarDealerUI.Singleton.currentCar = player.car;
		
		player.car.gameObject.SetActive(true);
		player.car.isPlayerCar = true;
		
		player.car.loadDataFromDB();
		player.car.setCarSkin();
		
		selectedCarName = player.car.fullName;
		updateCarName();
		
		Events.instance.Raise(new CarSelectedEvent(player.car));

		// With the flag set, the chosen car's name is saved as the selection without a purchase
		// check.
		if( selectCarIfIsCarPurchased )
			GameManager.Player.carCollectionInstance.setSelectedCar(selectedCarName);
		
		StartCoroutine(waitForEndOfFrameNext());
	}

	/// <summary>
	/// Removes only the first car whose full name contains the given text.
	/// </summary>
	public void removeCarFromBuffer(string _carName)
	{
		for(int i = 0; i < _buffer.Count; i++)
		{
			if(_buffer[i].fullName.Contains(_carName))
			{
				_buffer.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Uses an exact full-name match, unlike the substring matches used elsewhere, and returns null
	/// when nothing matches.
	/// </summary>
	public Car getCarByName(string _carName)
	{
		for(int i = 0; i < _buffer.Count; i++)
		{
			if(_buffer[i].fullName == _carName)
			{
				return _buffer[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Upgrade topics are looked up in every component of every car; other topic types are compared
	/// with each car's pattern topic. The first match in buffer order wins.
	/// </summary>
	public Car getCarByResearchTopic(ResearchTopic _researchTopic)
	{
		if(_researchTopic.topicType == ResearchTopic.TopicType.Upgrade)
		{
			for(int i = 0; i < _buffer.Count; i++)
			{
				foreach(CarComponentGroup carComponentGroup in _buffer[i].componentList.groups)
				{
					foreach(CarComponent carComponent in carComponentGroup.components)
					{
						if(carComponent.researchTopic == _researchTopic)
						{
							return _buffer[i];
						}
					}
				}
			}
		}
		else
		{
			for(int i = 0; i < _buffer.Count; i++)
			{
				if(_buffer[i].pattern.researchTopic == _researchTopic)
				{
					return _buffer[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// UpdateUI runs at the end of the frame, after the switch made during this frame.
	/// </summary>
	IEnumerator waitForEndOfFrameNext()
	{
		yield return new WaitForEndOfFrame();
		CarDealerUI.Singleton.UpdateUI();
	}


	/// <summary>
	/// Uses the same stepping as next() but only previews the target; nothing is activated, saved
	/// or raised.
	/// </summary>
	public Car nextCar
	{
		get
		{
			int index = _buffer.IndexOf(player.car);
			index++;
			index %= _buffer.Count;

			index = nexIndexIfCarNotPurchased(index);

			return _buffer[index];
		}
	}

	/// <summary>
	/// Selects the car one position before the first unpurchased car, wrapping around: with 4 cars
	/// and the first unpurchased at index 0, (0-1+4)%4 = 3. When every car is purchased, nothing
	/// changes.
	/// </summary>
	void selectNextNotPurchasedCar()
	{
		for(int i = 0; i < _buffer.Count; i++)
		{
			if(!GameManager.Player.carCollectionInstance.isCarPurchased(_buffer[i].fullName))
			{
				if(i < 0)
				{
					Debug.LogError("CarDealerManager 427: i < 0" );
				}

				next((i - 1 + _buffer.Count) % _buffer.Count);

				SwipeSelector.arrowButtonClicked = true;
				SwipeSelector.nextSelectionButtonLeft = true;

				break;
			}
		}
	}

	/// <summary>
	/// Mirrors next(): with player.car at index 0, i becomes -1 and wraps to Count-1, then
	/// unpurchased cars are skipped backward.
	/// </summary>
	public void back()
	{
		player.car.gameObject.SetActive(false);
		player.car.isPlayerCar = false;
		
		
		int i = _buffer.IndexOf(player.car);
		i--;  
		
		if(i < 0)
			i = _buffer.Count - 1;  

		i = previewIndexIfCarNotPurchased(i);
		
		player.car = _buffer[i];
		
		player.car.gameObject.SetActive(true);
		player.car.isPlayerCar = true;

		player.car.loadDataFromDB();
		player.car.setCarSkin();

		selectedCarName = player.car.fullName;
		updateCarName();
		
		Events.instance.Raise(new CarSelectedEvent(player.car));
	}

	public Car previousCar
	{
		get
		{
			int index = _buffer.IndexOf(player.car);
			index--;  
			
			if(index < 0)
				index = _buffer.Count - 1;  
			
			index = previewIndexIfCarNotPurchased(index);

			return _buffer[index];
		}
	}

	/// <summary>
	/// In MyCars mode, advances with wrap-around until a purchased car is found, checking at most
	/// Count-1 further cars. Example with 4 cars, start 2 and only car 0 purchased: 2 to 3 to 0,
	/// stopping at 0. If none is purchased, it stops on the car just before the start.
	/// </summary>
	int nexIndexIfCarNotPurchased(int index)
	{
		if(show == Show.MyCars)
		{
			for(int i = 0; !GameManager.Player.carCollectionInstance.isCarPurchased(_buffer[index].fullName) && i < _buffer.Count - 1; i++, index++, index %= _buffer.Count)
			{
			}
		}

		return index;
	}

	int getIndexByName(string carName)
	{
		for(int i = 0; i < _buffer.Count; i++)
		{
			if( _buffer[i].fullName == carName)
				return i;
		}

		return -1;
	}

	/// <summary>
	/// With checkPurchase set, only purchased cars of the tier count; returns the first match in
	/// buffer order, or -1.
	/// </summary>
	int getIndexByTier(Car.Tier carTier, bool checkPurchase = false)
	{
		for(int i = 0; i < _buffer.Count; i++)
		{
			if( _buffer[i].tier == carTier)
			{
				if(checkPurchase)
				{
					if(isCarPurchased(_buffer[i]))
					{
						return i;
					}
				}
				else
				{
					return i;
				}
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Backward counterpart of nexIndexIfCarNotPurchased, with the same Count-1 limit on cars
	/// checked.
	/// </summary>
	int previewIndexIfCarNotPurchased(int index)
	{
		if(show == Show.MyCars)
		{
			for(int i = 0; !GameManager.Player.carCollectionInstance.isCarPurchased(_buffer[index].fullName) && i < _buffer.Count - 1; i++)
			{
				index--;
				
				if(index < 0)
					index = _buffer.Count - 1;  
			}
		}

		return index;
	}

	/// <summary>
	/// When substractCash is false, the cash check and spending are skipped and BuyCarEvent is
	/// still raised. When it is true and cash is short, the method returns without raising
	/// anything.
	/// </summary>
	public void buyWithCash(bool substractCash = true)
	{
		if( GameManager.Player.cash < player.car.price.discountedCash )
			if(substractCash)
				return;


		if(substractCash)
		{

			GameManager.Player.cash -= player.car.price.discountedCash;
			
			EventTrackingManager.FuseEventTracking.RegisterSpendGrind(player.car.price.discountedCash, 
			                                             EventTrackingManager.FuseEventTracking.SpendGrindTarget.Buy_Car);

			EventTrackingManager.FuseEventTracking.RegisterBuyCarEvent(player.car, player.car.price.discountedCash, 0);

			EventTrackingManager.FuseEventTracking.CashSpentOnCarPurchaseByCampaignProgress +=  player.car.price.discountedCash;
		}

		Events.instance.Raise(new BuyCarEvent(player.car));
			
	}

	/// <summary>
	/// Spends discountedGold and records the purchase before raising BuyCarEvent; with too little
	/// gold, nothing happens.
	/// </summary>
	public void buyWithGold()
	{
		if( GameManager.Player.gold < player.car.price.discountedGold )
			return;
		
		GameManager.Player.gold -= player.car.price.discountedGold;

		EventTrackingManager.FuseEventTracking.RegisterSpendPremium(player.car.price.discountedGold, 
		                                               EventTrackingManager.FuseEventTracking.SpendPremiumTarget.Buy_Car);

		EventTrackingManager.FuseEventTracking.RegisterBuyCarEvent(player.car, 0, player.car.price.discountedGold);

		EventTrackingManager.FuseEventTracking.GoldSpentOnCarPurchaseByCampaignProgress +=  player.car.price.discountedGold;

		Events.instance.Raise(new BuyCarEvent(player.car));
	}

	public bool isCarPurchased()
	{
		return GameManager.Player.carCollectionInstance.isCarPurchased(selectedCarName);
	}

	public bool isCarPurchased(Car car)
	{
		return GameManager.Player.carCollectionInstance.isCarPurchased(car.fullName);
	}
	
	public bool isCarPurchased(string _selectedCarName)
	{
		return GameManager.Player.carCollectionInstance.isCarPurchased(_selectedCarName);
	}


	public bool hasEnoughCash
	{
		get
		{
			return GameManager.Player.cash >= getCarPrice.cash;
		}
		
	}
	
	public bool hasEnoughGold
	{
		get
		{
			return GameManager.Player.gold >= getCarPrice.gold;
		}
	}

	public Price getCarPrice
	{
		get
		{
			return player.car.price;
		}
	}

	string getSelectedCar()
	{
		return GameManager.Player.carCollectionInstance.getSelectedCar();
	}

	public void updateSelectedCar()
	{
		GameManager.Player.carCollectionInstance.setSelectedCar(selectedCarName);
	}
	
	/// <summary>
	/// True only when the saved selection equals the displayed car's full name exactly.
	/// </summary>
	public bool isCarSelected()
	{
		return getSelectedCar() == player.car.fullName;
	}

}
