using UnityEngine;

/// <summary>
/// The customize screen: PreviewSkin puts a skin on the player's car and shows its name, and its buy button
/// while the skin is not owned yet.
/// </summary>
public class CarCustomizeUI : MonoBehaviour
{
	public UILabel skinNameLabel;
	public CarSkinBuyButton buyButton;

	public void PreviewSkin(CarSkin skin)
	{
		if (GameManager.Player != null && GameManager.Player.car != null)
			GameManager.Player.car.setCarSkin(skin);

		if (skinNameLabel != null) skinNameLabel.text = skin.name;
		if (buyButton != null)
		{
			bool owned = skin.isDefault || skin.isPurchased;
			if (!owned) buyButton.Skin = skin;
			NGUITools.SetActive(buyButton.gameObject, !owned);
		}
	}
}
