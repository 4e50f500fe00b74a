// Stand-in for Colorful's camera effects (CC_RadialBlur, CC_ChannelMixer) as the game uses them: components
// switched on and off on the camera and holding their settings; nothing is drawn.
using UnityEngine;

public class CC_RadialBlur : MonoBehaviour
{
}

public class CC_ChannelMixer : MonoBehaviour
{
	public float constantR;
}
