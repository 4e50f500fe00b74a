// A curve played over time (FmodVehicleAudio's slow-motion time scale and volume fades): the game's
// AnimationFloatCurve, read through `result`.
[System.Serializable]
public class CurvePlayer : AnimationFloatCurve
{
	public float result
	{
		get { return value; }
	}
}
