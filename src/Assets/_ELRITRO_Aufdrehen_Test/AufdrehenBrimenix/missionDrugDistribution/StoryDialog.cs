using UnityEngine;

// Base of the trafficking story screens (DealUI, MissionCompleteUI, MissionFailedUI): each of them keeps
// and shows its own labels; nothing is shared beyond being a MonoBehaviour.
public class StoryDialog : MonoBehaviour
{
}
