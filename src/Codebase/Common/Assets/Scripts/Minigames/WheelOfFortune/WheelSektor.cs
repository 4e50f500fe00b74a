/*
 * Draws one wheel sector for a PrizeData: it fills a sprite to the prize's share of the circle,
 * rotates the sector to its start position and shows either the token icon or the gold amount.
 */
using UnityEngine;

public class WheelSektor : MonoBehaviour
{
    public UISprite sektorSprite;
    public GameObject tokenPlaceHolder;
    public UISprite tokenIcon;
    public UILabel tokenIdLabel;

    public WheelOfFortuneUI.PrizeData prize;
    public float sektorPosition;

    public void Set(float usedChance, WheelOfFortuneUI.PrizeData prize)
    {
        this.prize = prize;
        sektorPosition = usedChance;

        // The sector is rotated by 360 times its start fraction, and the icon holder by 180 times
        // its chance, which is half the sector's width. For example, a chance of 0.25 turns the
        // icon holder 45 degrees inside a 90 degree sector.
        sektorSprite.fillAmount = prize.chance;
        var rot = Quaternion.Euler(new Vector3(0, 0, 360 * usedChance));
        gameObject.transform.localRotation = rot;
        tokenPlaceHolder.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180 * prize.chance));

        sektorSprite.color = prize.color;
        if (!prize.gold)
        {
            if (prize.token == null)
            {

				tokenIcon.gameObject.SetActive(false);
				// A token prize with no token gets a fully transparent sector and no icon; the
				// gold label is left as it is.
				sektorSprite.color = new Color(0, 0, 0, 0);
                return;
            }
            if (prize.token.iconAtlas != null && prize.token.spriteName != string.Empty)
            {
                tokenIcon.atlas = prize.token.iconAtlas;
                tokenIcon.spriteName = prize.token.spriteName;
            }
        }
        else
        {
            tokenIdLabel.gameObject.SetActive(true);
            tokenIdLabel.text = prize.goldAmount.ToString();
        }
    }
}
