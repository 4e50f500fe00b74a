/*
 * Stores a donation count and id; setting DonateCount also writes the count into the label when
 * one is assigned.
 */
using UnityEngine;

public class NitroDonateAction : MonoBehaviour {
	private int donateCount;
	public int id;
	public UILabel donateCounterLabel;

	public int DonateCount {
		get{return donateCount;}
		set{
			donateCount = value;
			if(donateCounterLabel != null){
				print("don");
				donateCounterLabel.text = donateCount.ToString();
			}
			}
	}
}
