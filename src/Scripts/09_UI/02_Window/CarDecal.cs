/*
 * Data for one decal; a negative price or bonus hides its panel in the shop.
 */
using UnityEngine;

public class CarDecal : MonoBehaviour
{
	public UISprite sprite;
	public string name;
	public int price;
	public int bonus;
	public GameObject carPainter;
}
