using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

// The player's fuel: every race start costs costPerLevel; the tank refills by one unit every
// secondsPerUnit (also while the game is closed) up to maxFuel; bought or rewarded fuel is added; a free
// fuel period lets races start without cost. Fuel is kept in PlayerLocalData, the times in ObscuredPrefs.
public class FuelManager : MonoBehaviour
{
	public static FuelManager Singleton { get; private set; }

	public int maxFuel = 100;
	public int costPerLevel = 20;
	public float secondsPerUnit = 60f;
	public bool getFuelByRankUp = true;

	private const string RefillTimeKey = "FuelManager_RefillTime";
	private const string FreeFuelEndKey = "FuelManager_FreeFuelEnd";

	private DateTime _refillTime;
	private int _lastTickSecond = -1;

	private void Awake()
	{
		if (Singleton == null) Singleton = this;
		_refillTime = readTime(RefillTimeKey, DateTime.UtcNow);
		refill();
	}

	public float fuel
	{
		get { return PlayerLocalData.GetFuel(maxFuel); }
		private set
		{
			PlayerLocalData.setFuel(value, 0, maxFuel);
			Events.instance.Raise(new FuelChangeEvent());
		}
	}

	public bool isFreeFuel { get { return freeFuelRemainingSeconds > 0; } }

	public bool isEnoughForUse { get { return isFreeFuel || fuel >= costPerLevel; } }

	// seconds until the tank is full
	public int remainingSeconds { get { return secondsUntil(maxFuel); } }

	// seconds until there is fuel for one race
	public int remainingSecondsToFillPerCost { get { return secondsUntil(costPerLevel); } }

	public int freeFuelRemainingSeconds
	{
		get { return Mathf.Max(0, (int)Math.Ceiling((readTime(FreeFuelEndKey, DateTime.MinValue) - DateTime.UtcNow).TotalSeconds)); }
	}

	// no amount (or 0): fill the tank
	public void addFuel(int amount = 0)
	{
		refill();
		fuel = amount <= 0 ? maxFuel : fuel + amount;
	}

	public void useFuel(GameObject sender = null)
	{
		refill();
		if (isFreeFuel)
		{
			Events.instance.Raise(new FuelUsedEvent(costPerLevel, sender));
			return;
		}
		if (fuel < costPerLevel)
		{
			Events.instance.Raise(new FuelUsedEvent(0, sender));
			return;
		}
		if (fuel >= maxFuel) setRefillTime(DateTime.UtcNow);
		fuel -= costPerLevel;
		Events.instance.Raise(new FuelUsedEvent(costPerLevel, sender));
	}

	public void startFreeFuel(int seconds)
	{
		DateTime start = isFreeFuel ? readTime(FreeFuelEndKey, DateTime.UtcNow) : DateTime.UtcNow;
		ObscuredPrefs.SetString(FreeFuelEndKey, start.AddSeconds(seconds).Ticks.ToString());
		Events.instance.Raise(new FuelChangeEvent());
	}

	private void Update()
	{
		refill();
		int second = (int)Time.realtimeSinceStartup;
		if (second != _lastTickSecond)
		{
			_lastTickSecond = second;
			Events.instance.Raise(new FuelTimeTicksEvent());
		}
	}

	private void refill()
	{
		float current = fuel;
		if (current >= maxFuel)
		{
			_refillTime = DateTime.UtcNow;
			return;
		}
		int units = (int)((DateTime.UtcNow - _refillTime).TotalSeconds / secondsPerUnit);
		if (units <= 0) return;
		setRefillTime(_refillTime.AddSeconds(units * secondsPerUnit));
		fuel = current + units;
	}

	private int secondsUntil(float amount)
	{
		float missing = amount - fuel;
		if (missing <= 0) return 0;
		double sinceRefill = (DateTime.UtcNow - _refillTime).TotalSeconds;
		return Mathf.Max(0, (int)Math.Ceiling(Mathf.Ceil(missing) * secondsPerUnit - sinceRefill));
	}

	private void setRefillTime(DateTime time)
	{
		_refillTime = time;
		ObscuredPrefs.SetString(RefillTimeKey, time.Ticks.ToString());
	}

	private static DateTime readTime(string key, DateTime fallback)
	{
		long ticks;
		return long.TryParse(ObscuredPrefs.GetString(key, string.Empty), out ticks) ? new DateTime(ticks, DateTimeKind.Utc) : fallback;
	}
}
