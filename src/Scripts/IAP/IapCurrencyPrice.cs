/*
 * Shows store prices for in-app products in UI labels. Each GoogleSkuInfo entry in the shared
 * PriceInfo list is matched by product id to one of the labels, and the label text becomes the
 * currency code plus the amount converted from micros. Awake registers the scene instance as the
 * singleton, and ChangePrice is the call that writes the label text.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class IapCurrencyPrice : MonoBehaviour {

	/// <summary>
	/// NGUI labels set by ChangePrice. Which product fills price1 to price13 is fixed by the
	/// product id checks there, not by the numbering.
	/// </summary>
	public UILabel price;
	public UILabel price1;
	public UILabel price2;
	public UILabel price3;
	public UILabel price4;
	public UILabel price5;
	public UILabel price6;
	public UILabel price7;
	public UILabel price8;
	public UILabel price9;
	public UILabel price10;
	public UILabel price11;
	public UILabel price12;
	public UILabel price13;
	private static IapCurrencyPrice singleton=new IapCurrencyPrice();
	private IapCurrencyPrice(){} 
	
	/// <summary>
	/// Static, so every instance and caller shares one list of SKU details.
	/// </summary>
	public static List<GoogleSkuInfo> PriceInfo = null;

	void Start () {
	}

	/// <summary>
	/// Returns whatever instance the static field holds at the time of the call. It does no lookup
	/// of its own.
	/// </summary>
	public static IapCurrencyPrice Singleton()
	{
		return singleton;
	}

	/// <summary>
	/// Takes over the singleton slot only when it is empty, so the first instance registered keeps
	/// it.
	/// </summary>
	void Awake()
	{
		if( singleton == null)
			singleton=this;
	}

	void Update () {
	
	}

	/// <summary>
	/// Works through PriceInfo entry by entry and rewrites the labels whose product ids match.
	/// </summary>
	public void ChangePrice() 	
	{
		PriceInfo = new List<GoogleSkuInfo>();
		if((PriceInfo != null))
		{
			for(int i =0;i<PriceInfo.Count;i++)
			{
				Debug.Log("Price count is "+PriceInfo.Count);
				Debug.Log("product id is "+PriceInfo[i].productId);
				Debug.Log("setting value");
				
				price.text = "67677";

				// Each check runs on its own, with no else, so an id that matches several checks
				// updates every matching label. string.Compare returning 0 means the ids match
				// exactly, with the same case.
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.goldwallet") == 0)
				{
					Debug.Log("setting value2");
					// Micros are millionths of the currency unit. Dividing by 1000000 gives the
					// amount in whole units, so 2000000 micros with code USD shows as "USD 2".
					price1.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.goldbar") == 0)
				{
					Debug.Log("setting value3");
					price2.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.goldwallet50") == 0)
				{
					Debug.Log("setting value4");
					price3.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.chestofgold50") == 0)
				{
					Debug.Log("setting value5");
					price4.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.bagofgold25") == 0)
				{
					Debug.Log("setting value6");
					price5.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.bagofgold") == 0)
				{
					Debug.Log("setting value7");
					price6.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.chestofgold") == 0)
				{
					Debug.Log("setting value8");
					price7.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.goldvault") == 0)
				{
					Debug.Log("setting value9");
					price8.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.sparechange") == 0)
				{
					Debug.Log("setting value10");
					price9.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.stackofcash") == 0)
				{
					Debug.Log("setting value11");
					price10.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.stackofcash") == 0)
				{
					Debug.Log("setting value12");
					price11.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.bagofcash") == 0)
				{
					Debug.Log("setting value13");
					price12.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				if(string.Compare(PriceInfo[i].productId,"com.rg.racingwars.cashvault") == 0)
				{
					Debug.Log("setting value14");
					price13.text = PriceInfo[i].priceCurrencyCode +" "+PriceInfo[i].priceAmountMicros/1000000;
				}
				
			    // Logs once for each entry the loop handles.
			    Debug.Log("On price changed called");
			}
		}
		else
		{
			Debug.Log("Price info is null");
		}
	}
}
