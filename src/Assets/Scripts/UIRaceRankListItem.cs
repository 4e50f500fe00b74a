/*
 * Fills one row of a race ranking list from a result entry: name, car details, finish time, points
 * and 1-based rank, plus an optional profile picture. The name can go to an old-style UILabel, to
 * a UnityEngine.UI Text, or both, and either may be left unset.
 */
using UnityEngine;

public class UIRaceRankListItem : MonoBehaviour
{
    public UILabel playerName;
    public UnityEngine.UI.Text txt_playerName; // Uses new UI
    public UILabel playerCarName;
    public UILabel playerCarPower;
    public UILabel playerCarTier;
    public UILabel finishTime;
    public UILabel racePoints;
    public UISprite cupSprite;
    public UISprite Bg;
    public UILabel Nr;
    public GameObject selector;
    public UITexture profileTexture;
    Texture defaultImage;

    void Awake()
    {
        if (profileTexture != null)
        {
            // Keeps the texture assigned in the scene before any profile image replaces it.
            defaultImage = profileTexture.mainTexture;
        }
    }

    public void Set(BossResultUI.ResultData _data, int _index, int _overallScore = 10000)
    {
        // The local player's name is shown in full. Any other name longer than 10 characters is
        // cut to its first 10 plus "...", e.g. "ABCDEFGHIJKL" becomes "ABCDEFGHIJ...". A null
        // playerName for another player throws at the Length check.
        if (_data.playerName == PlayerLocalData.Name)
        {
            if (playerName != null)
            {
                playerName.text = PlayerLocalData.Name;
            }
            if (txt_playerName != null)
            {
                txt_playerName.text = PlayerLocalData.Name;
            }
        }
        else
        {
            if (playerName != null)
            {
                playerName.text = _data.playerName;
            }
            if (txt_playerName != null)
            {
                txt_playerName.text = _data.playerName;
            }

            if (_data.playerName.Length > 10)
            {
                if (playerName != null)
                {
                    playerName.text = playerName.text.Substring(0, 10) + "...";
                }
                if (txt_playerName != null)
                {
                    txt_playerName.text = txt_playerName.text.Substring(0, 10) + "...";
                }
            }
        }
        // Unlike the two name fields, these labels are required and must be assigned.
        playerCarName.text = _data.carName;
        playerCarPower.text = "Power: " + _data.carPower;
        playerCarTier.text = "Tier: " + _data.carTier;
        // A finishTime of -1 marks a racer who did not finish.
        finishTime.text = _data.finishTime != -1 ? Calculator.ToTime(_data.finishTime, "{0:00}:{1:00}:{2:00}") : "DNF";
        racePoints.text = _data.racePoints.ToString();
        // Rank is shown 1-based: index 0 displays as 1.
        Nr.text = ((_index) + 1).ToString();
    }

    public void setProfileImage(Texture2D _image, int index)
    {
        // A missing image falls back to the game's default profile image, but in that case the
        // texture object is not re-activated.
        if (_image == null || profileTexture == null)
        {
            if (profileTexture != null)
            {
                profileTexture.mainTexture = GameManager.Singleton.defaultProfileImage;
            }
            return;
        }
        profileTexture.gameObject.SetActive(true);
        profileTexture.mainTexture = _image;
    }

    /// <summary>
    /// Will remove any tween color animation from the selector, and set it to the tween color to value
    /// </summary>
    public void HoldSelectorTweenColor()
    {
        if (selector != null)
        {
            TweenColor tween = selector.GetComponent<TweenColor>();
            UISprite spr = selector.GetComponent<UISprite>();

            // Both components must be present; otherwise the selector is left unchanged.
            if (tween != null && spr != null)
            {
                spr.color = tween.to;
                tween.enabled = false;
            }
        }
    }
}
