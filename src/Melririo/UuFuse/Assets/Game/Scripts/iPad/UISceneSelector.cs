/*
 * Builds a centred, swipeable list of LevelSelectItem entries from a template object, one for each
 * enabled level. It highlights whichever item UICenterOnChild settles on. The SwipeSelector object
 * is hidden while this selector is enabled. It also offers static completion flags stored per
 * scene name in ObscuredPrefs.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class UISceneSelector : MonoBehaviour
{
	public UIGrid				grid;
	public UIDraggablePanel		drag;
	public GameObject			clone;

	UICenterOnChild				center;

	public bool					unlockAll	= false;

	public SkipRace				skipRace;

	public static UISceneSelector Singleton
	{
		get;
		private set;
	}

	private LevelSelectItem		lastCentered	= null;

	private bool				restricted		= false;

	void Start ()
	{
		// The first instance to start becomes Singleton. Later instances still build their lists
		// but are not reachable through it.
		if (Singleton == null)
		{
			Singleton = this;
		}

		initLevels();

		if (SwipeSelector.Singleton != null)
			SwipeSelector.Singleton.gameObject.SetActive(false);
	}

	void initLevels()
	{
		foreach (LevelData ld in LevelManager.Singleton.levels)
		{
			if(!ld.enabled)
				continue;
			
			GameObject go = (GameObject)Instantiate(clone, clone.transform.position, clone.transform.rotation);

			go.transform.parent		= grid.transform;
			// Scale is reset after parenting so each item ends up with unit local scale inside the
			// grid.
			go.transform.localScale	= Vector3.one;
			LevelSelectItem lsi		= go.GetComponent<LevelSelectItem>();
			lsi.levelData			= ld;

			lsi.refreshUI();
		}

		center = grid.GetComponent<UICenterOnChild>();
		if (center)
		{
			center.onFinished += OnCenterFinished;
		}

		// The template is destroyed only after all clones are made. Reposition runs last to lay
		// out the new children.
		NGUITools.Destroy(clone);

		grid.Reposition();
	}

	void OnCenterFinished()
	{
		LevelSelectItem centered = center.centeredObject.GetComponent<LevelSelectItem>();
		// Nothing changes when centring lands on the same item again. Otherwise the new item is
		// switched on before the old one is switched off.
		if (centered != lastCentered)
		{
			if (centered != null)
			{
				centered.setState(true);
			}

			if (lastCentered != null)
			{
				lastCentered.setState(false);
			}

			lastCentered = centered;
		}
	}

	void Update()
	{
	    if (!InputManager.getTap(0).flick.left90 && InputManager.getTap(0).flick.right90) {
	    }
	}
	
	void OnEnable() {
		if (SwipeSelector.Singleton != null) {
		    SwipeSelector.Singleton.gameObject.SetActive(false);
			}
	}
	
	void OnDisable() {
		if (SwipeSelector.Singleton != null) {
		    SwipeSelector.Singleton.gameObject.SetActive(true);
			}
	}
	
	void LateUpdate()
	{
	}

	public static bool isCompleted(string _scene) {
		// Any stored value other than the -1 default counts as completed, and setCompleted stores
		// 0, which meets that test.
		return (ObscuredPrefs.GetInt(_scene,-1) == -1 ? false : true);
	}
	
	public static void setCompleted(string _scene) {
		ObscuredPrefs.SetInt(_scene,0);
	}
}
