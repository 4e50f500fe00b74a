/*
 * Lights the first _count stars and dims the rest, in array order.
 */
using UnityEngine;

public class MGMapMarkerStars : MonoBehaviour
{
	public MGMapMarkerStar[] stars;

	public void setActiveStarsCount(int _count)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].setActive(i < _count);
		}
	}
}
