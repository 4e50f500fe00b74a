using UnityEngine;

// The arrows in the garage that show the car selection can be swiped: they appear after showAfter seconds
// without a swipe; SwipeSelector sets resetTimer on every swipe, which hides them and starts over.
public class SwipeIndicatorArrows : MonoBehaviour
{
	public static bool resetTimer;

	public GameObject[] arrows = new GameObject[0];
	public float showAfter = 5f;

	private float _timer;

	private void OnEnable()
	{
		_timer = 0f;
		show(false);
	}

	private void Update()
	{
		if (resetTimer)
		{
			resetTimer = false;
			_timer = 0f;
			show(false);
		}

		if (_timer < showAfter)
		{
			_timer += Time.deltaTime;
			if (_timer >= showAfter) show(true);
		}
	}

	private void show(bool _value)
	{
		foreach (GameObject arrow in arrows)
		{
			if (arrow != null) arrow.SetActive(_value);
		}
	}
}
