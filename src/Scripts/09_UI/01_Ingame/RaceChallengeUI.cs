using UnityEngine;

/// <summary>
/// The street-race challenge popup that EscapeSpawnManager makes: shows the escaper's race data (opponent,
/// gang, car, what a win or a loss pays) while the game is paused; ChallengeUIAction accepts or declines it
/// through the TransitionTrigger that raised it.
/// </summary>
public class RaceChallengeUI : MonoBehaviour
{
	[System.Serializable]
	public class UI
	{
		public UILabel opponentName;
		public UILabel opponentGang;
		public UILabel opponentCar;
		public UILabel winCash;
		public UILabel loseCash;
	}

	public UI ui = new UI();
	public string cashFormat = "[$] {0}";

	public TransitionTrigger transitionTrigger;

	public void show()
	{
		NGUITools.SetActive(gameObject, true);
	}

	public void hide()
	{
		NGUITools.SetActive(gameObject, false);
	}

	public void RefreshUI(ServerRaceData data)
	{
		if (data == null) return;
		SetText(ui.opponentName, data.opponentName);
		SetText(ui.opponentGang, data.opponentGang);
		SetText(ui.opponentCar, string.IsNullOrEmpty(data.opponentCar) ? data.carName : data.opponentCar);
		SetText(ui.winCash, string.Format(cashFormat, data.winCash));
		SetText(ui.loseCash, string.Format(cashFormat, data.loseCash));
	}

	static void SetText(UILabel label, string text)
	{
		if (label != null) label.text = text ?? string.Empty;
	}
}
