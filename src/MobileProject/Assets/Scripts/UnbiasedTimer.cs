using System;
using CodeStage.AntiCheat.ObscuredTypes;

// A countdown of real time that goes on while the game is closed: start() records when it began
// (in ObscuredPrefs under its key), so that after the next start it is still running, or done.
// Kept by UnbiasedTimerManager, which forwards awake/pause/quit.
[System.Serializable]
public class UnbiasedTimer
{
	public string key = string.Empty;
	public int seconds;

	private bool _started;
	private DateTime _startTime;

	public UnbiasedTimer()
	{
	}

	public UnbiasedTimer(string key, int seconds)
	{
		this.key = key;
		this.seconds = seconds;
	}

	string prefsKey { get { return "UnbiasedTimer_" + key; } }

	// Reads when the timer was started, if it was.
	public void awake()
	{
		long ticks;
		_started = long.TryParse(ObscuredPrefs.GetString(prefsKey, string.Empty), out ticks);
		_startTime = _started ? new DateTime(ticks, DateTimeKind.Utc) : DateTime.MinValue;
	}

	public void onApplicationPause(bool paused)
	{
		if (paused) save();
	}

	public void onApplicationQuit()
	{
		save();
	}

	public void start()
	{
		_started = true;
		_startTime = DateTime.UtcNow;
		save();
	}

	public void stop()
	{
		_started = false;
		save();
	}

	// Started and its time has not run out.
	public bool isActive
	{
		get { return _started && elapsedTime.TotalSeconds < seconds; }
	}

	// Real time since start() (zero if it was never started).
	public TimeSpan elapsedTime
	{
		get
		{
			if (!_started) return TimeSpan.Zero;
			TimeSpan elapsed = DateTime.UtcNow - _startTime;
			return elapsed < TimeSpan.Zero ? TimeSpan.Zero : elapsed;
		}
	}

	// Time left until it runs out (zero when not active).
	public TimeSpan remaining
	{
		get
		{
			if (!_started) return TimeSpan.Zero;
			TimeSpan left = TimeSpan.FromSeconds(seconds) - elapsedTime;
			return left < TimeSpan.Zero ? TimeSpan.Zero : left;
		}
	}

	void save()
	{
		ObscuredPrefs.SetString(prefsKey, _started ? _startTime.Ticks.ToString() : string.Empty);
		ObscuredPrefs.Save();
	}
}
