using UnityEngine;

/// <summary>
/// The customize screen: hands its preview buttons the player car's skins; PreviewSkin puts a skin on the player's car
/// and shows its name, and its buy button while the skin is not owned yet; an owned or just bought skin is selected and saved.
/// </summary>
public class CarCustomizeUI : MonoBehaviour
{
	public UILabel skinNameLabel;
	public CarSkinBuyButton buyButton;
	public CarSkinPreviewButton[] previewButtons = new CarSkinPreviewButton[0];

	void OnEnable()
	{
		Events.instance.AddListener<CarSkinPurchasedEvent>(OnCarSkinPurchased);
		if (GameManager.Player == null || GameManager.Player.car == null) return;
		CarSkin[] skins = GameManager.Player.car.pattern.carSkins;
		for (int i = 0; i < previewButtons.Length; i++)
		{
			previewButtons[i]._carCustomizeUi = this;
			previewButtons[i].carSkin = i < skins.Length ? skins[i] : null;
		}
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<CarSkinPurchasedEvent>(OnCarSkinPurchased);
	}

	void OnCarSkinPurchased(CarSkinPurchasedEvent e)
	{
		PreviewSkin(e.skin);
	}

	public void PreviewSkin(CarSkin skin)
	{
		if (GameManager.Player != null && GameManager.Player.car != null)
			GameManager.Player.car.setCarSkin(skin);
		if (GameManager.Player != null && GameManager.Player.car != null && (skin.isDefault || skin.isPurchased))
			GameManager.Player.car.pattern.SelectCarSkin(skin);

		if (skinNameLabel != null) skinNameLabel.text = skin.name;
		if (buyButton != null)
		{
			bool owned = skin.isDefault || skin.isPurchased;
			if (!owned) buyButton.Skin = skin;
			NGUITools.SetActive(buyButton.gameObject, !owned);
		}
	}
}
