using UnityEngine;

// The finish line of a race against bosses (AIBoss): when the player's car crosses it on its last lap the
// race ends (OnRaceEndEvent: won if no boss finished before) and BossResultUI shows the standings, which
// getResultsData builds from the player and every boss (finished ones by time, the others by distance).
public class BossEndRaceTrigger : MonoBehaviour
{
	public static BossEndRaceTrigger Singleton { get; private set; }

	private bool _finished;
	private float _playerFinishTime = -1f;

	private void Awake()
	{
		Singleton = this;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player" && lastLapDone) finish();
	}

	private void Update()
	{
		if (RaceProgressIndicatorPath.Singleton != null && lastLapDone) finish();
	}

	private bool lastLapDone
	{
		get
		{
			RaceProgressIndicatorPath path = RaceProgressIndicatorPath.Singleton;
			return path == null || path.currentLap >= path.lapCount;
		}
	}

	private void finish()
	{
		if (_finished) return;
		_finished = true;
		_playerFinishTime = TimerUI.TimeSinceTimerStarted;

		bool bossFirst = false;
		if (AIBoss.Singleton != null)
		{
			foreach (AIBoss boss in AIBoss.Singleton.bosses)
			{
				if (boss != null && boss.finishTime != -1f) bossFirst = true;
			}
		}

		Events.instance.Raise(new OnRaceEndEvent(bossFirst ? OnRaceEndEvent.State.OnLose : OnRaceEndEvent.State.OnWin));

		if (BossResultUI.Singleton != null) BossResultUI.Singleton.show(getResultsData());
	}

	public BossResultUI.ResultsData getResultsData()
	{
		BossResultUI.ResultsData data = new BossResultUI.ResultsData();

		Car car = GameManager.Player.car;
		RaceProgressIndicatorPath path = RaceProgressIndicatorPath.Singleton;
		data.add(PlayerLocalData.Name,
		         PlayerLocalData.UniqueIdentifier,
		         _playerFinishTime,
		         RaceProgressIndicatorPath.BestLapTime,
		         DataHelper.CalculateScore(_playerFinishTime, 100000, 240),
		         path != null ? path.currentDistance : 0f,
		         GameManager.Player.currentCarName,
		         car != null ? car.tier.ToString() : string.Empty,
		         car != null ? car.getHP() : 0,
		         GameManager.Singleton != null ? GameManager.Singleton.defaultProfileImage : null);

		if (AIBoss.Singleton != null)
		{
			foreach (AIBoss boss in AIBoss.Singleton.bosses)
			{
				if (boss == null) continue;
				data.add(boss.playerName,
				         string.Empty,
				         boss.finishTime,
				         0f,
				         boss.RacePoints,
				         boss.distanceCalculator != null ? boss.distanceCalculator.currentDistance : 0f,
				         boss.playerCarName,
				         boss.playerCarTier,
				         boss.playerCarPower,
				         boss.profileImage);
			}
		}

		return data;
	}
}
