/*
 * Runs a prize wheel whose sectors are built by Refresh, one per PrizeData entry, each covering a
 * slice sized by that entry's chance. Spin or the spin button sets State.Start, and Update then
 * advances through Rotate, Release and Stop on successive frames. In every state but Idle, Update
 * also maps the wheel's current z angle to a sector and keeps it as wonSektor, so Stop awards
 * whichever sector was matched last. Stop then raises the spin price, pays the prize, shows the
 * buttons and rebuilds the sectors with fresh tokens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class WheelOfFortuneUI : MonoBehaviour
{
    [Serializable]
    public class PrizeData
    {
        public bool gold = false;
        public int goldAmount = 0;

        public Token.TokenType tokenType;
        public float chance;
        public Token token;
        public Color color;
    }

    public enum State
    {
        Idle,
        Start,
        Rotate,
        Release,
        Stop
    }

    /// <summary>
    /// Idle makes Update return before the sector lookup, so wonSektor keeps its value while the
    /// wheel is at rest.
    /// </summary>
    public State currentState;

    public WheelSektor sectorTemplate;

    public GameObject nextButton;
    public GameObject spinButton;

    public Price initialSpinPrice;
    /// <summary>
    /// Starts at zero gold, which Stop reads as "no paid spin priced yet".
    /// </summary>
    private Price currentSpinPrice;
    public Price maxSpinPrice;
    public UILabel spinPriceLbl;

    public List<PrizeData> prizeDataList = new List<PrizeData>();
    private List<WheelSektor> sektorList = new List<WheelSektor>();
    private WheelSektor wonSektor;

    public Color wonColor;

    public float startingSpeed;
    private float currentSpeed;
    public float deceleration;
    public float freeRotationMaxTime;
    public float freeRotationMinTime;
    private float _freeRotationTime;
    private float _timeSpent;
    /// <summary>
    /// Token picked by the first token draw in Refresh. Later draws reject its id, and the field is
    /// not reset between Refresh calls.
    /// </summary>
    private Token firstUpgradeToken = null;

	void Awake ()
	{
		currentState = State.Idle;
	}

    private void Start()
    {
        if (nextButton != null)
        {
            nextButton.SetActive(false);
            // The next button gets a click handler only when both singletons exist; Stop shows the
            // button under the same condition.
            if(BossResultUI.Singleton != null && AsyncManager.Singleton != null)
                UIEventListener.Get(nextButton).onClick += OnNextClick;
        }

        spinButton.SetActive(false);
        currentSpinPrice = new Price();
        currentSpinPrice.currency = Currency.Gold;
        currentSpinPrice.gold = 0;

        UIEventListener.Get(spinButton).onClick += OnSpinAgainClick;
    }

    private void Update()
    {
        switch (currentState)
        {
            case State.Idle:
                return;
            case State.Start:
                // Free spin lasts a random time between zero and freeRotationMaxTime.
                _freeRotationTime = UnityEngine.Random.Range(0.0f, freeRotationMaxTime);
                _timeSpent = 0;
                currentSpeed = startingSpeed;
                currentState = State.Rotate;
                break;
            case State.Rotate:
                _timeSpent += Time.deltaTime;
                // Turns the wheel by speed times frame time, in degrees, lowering its z angle each
                // frame.
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, transform.localRotation.eulerAngles.z -
                    Time.deltaTime * currentSpeed));
                if (_timeSpent >= _freeRotationTime)
                {
                    _timeSpent = 0;
                    currentState = State.Release;
                }
                break;
            case State.Release:
                _timeSpent += Time.deltaTime;
                // Lerp clamps its factor to 1, so speed reaches zero after 1/deceleration seconds;
                // for example, a deceleration of 0.5 stops the wheel 2 seconds after release.
                currentSpeed = Mathf.Lerp(startingSpeed, 0, _timeSpent * deceleration);

                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, transform.localRotation.eulerAngles.z -
                    Time.deltaTime * currentSpeed));
                
                if (currentSpeed <= 0.0001f)
                {
                    currentSpeed = 0;
                    currentState = State.Stop;
                }
                break;
            case State.Stop:
                Events.instance.Raise(new WheelOfFortuneSpinFinishedEvent());
                // Calculate gold
                if (currentSpinPrice.gold == 0)
                    currentSpinPrice.gold = initialSpinPrice.gold;
                else
                {
                    // Price doubles after each stop, up to the maximum. For example, with an
                    // initial price of 50 and a maximum of 300, the first stop sets 50, and later
                    // stops give 100, 200, then 300 instead of 400.
                    currentSpinPrice.gold *= 2;
                    if (currentSpinPrice.gold > maxSpinPrice.gold)
                        currentSpinPrice.gold = maxSpinPrice.gold;
                }
                spinPriceLbl.text = "[G] " + currentSpinPrice.gold;
                spinButton.gameObject.SetActive(true);

                // Add prizes to user
                if (!wonSektor.prize.gold)
                {
                    TokenManager.AddToken(wonSektor.prize.token);
                }
                else
                {
                    GameManager.Player.gold += wonSektor.prize.goldAmount;
                    Debug.Log("Won " + wonSektor.prize.goldAmount + " gold.");
                }

                if (nextButton != null && BossResultUI.Singleton != null && AsyncManager.Singleton != null)
                {
                    nextButton.SetActive(true);
                }

                // Rebuilds the sectors so the next spin draws new random tokens.
                Refresh();
                currentState = State.Idle;
                break;
            default:
                break;
        }
        // Calculate which prize was won
        var currentSektor = GetPrize(Calculator.Map(transform.localRotation.eulerAngles.z, 0, 360, 1, 0));
        // A null result means the angle falls outside every sector, and the previous winner is
        // kept.
        if (currentSektor != null)
        {
            wonSektor = currentSektor;
            wonColor = wonSektor.prize.color;
        }
    }


    public void Refresh()
    {
        if (TokenManager.Singleton == null)
            return;

        // Destroys the previous sectors first so repeated calls do not stack copies.
        foreach (var sektor in sektorList)
            Destroy(sektor.gameObject);
        sektorList.Clear();
        // The template is briefly active so its clones start active, then it is hidden again once
        // all sectors exist.
        sectorTemplate.gameObject.SetActive(true);
        float usedChance = 0;

        foreach (var prize in prizeDataList)
        {
            if (!prize.gold)
            {
                var isRandomTokenSet = false;
                // Redraws until a token is accepted. A null draw is logged and ends the loop, and
                // the first token drawn is always accepted. A later draw is accepted when its id
                // differs from the first one or fewer than two tokens of that type are active.
                while (!isRandomTokenSet)
                {
                    prize.token = TokenManager.GetRandomToken(prize.tokenType);
                    if (prize.token == null)
                    {
                        Debug.LogError("Haven't found any " + prize.tokenType + " token for wheel of fortune.");
                        isRandomTokenSet = true;
                    }

                    if (firstUpgradeToken == null)
                    {
                        firstUpgradeToken = prize.token;
                        isRandomTokenSet = true;
                    }
                    else if (prize.token != null && (prize.token.id != firstUpgradeToken.id || TokenManager.GetActiveTokensByType(prize.tokenType).Count < 2))
                    {
                        isRandomTokenSet = true;
                    }
                }
            }

            var sektor = Instantiate(sectorTemplate, transform.position, transform.rotation) as WheelSektor;
            sektor.transform.parent = transform;
            sektor.transform.localScale = Vector3.one;
            // Each sector starts where the previous one ended: with chances 0.5, 0.3 and 0.2, the
            // sectors start at 0, 0.5 and 0.8.
            sektor.Set(usedChance, prize);
            usedChance += prize.chance;
            sektorList.Add(sektor);
            sektor.name = sectorTemplate.name + " " + sektorList.Count;
        }
        sectorTemplate.gameObject.SetActive(false);

        spinPriceLbl.text = "[G] " + (currentSpinPrice == null ? 0 : currentSpinPrice.gold);
    }


    public void Spin()
    {
        currentState = State.Start;
    }

    public void OnSpinAgainClick(GameObject go)
    {
        // Gold is taken before the spin starts, and the button hides until Stop shows it again.
        var goldNeeded = currentSpinPrice.gold;
        if (GameManager.Player.gold >= goldNeeded)
        {
            GameManager.Player.gold -= currentSpinPrice.gold;
            Spin();
            spinButton.SetActive(false);
        }
        else
            Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
    }

    public void OnNextClick(GameObject go)
    {
        Events.instance.Raise(new WheelOfFortuneCompletedEvent());
    }

    private WheelSektor GetPrize(float rotationInPercent)
    {
        // Matches against the half-open range from sektorPosition up to sektorPosition plus
        // chance, and returns the first sector that fits, in list order.
        foreach (var sektor in sektorList)
            if (rotationInPercent >= sektor.sektorPosition &&
                rotationInPercent < sektor.sektorPosition + sektor.prize.chance)
                return sektor;
        return null;
    }
}
