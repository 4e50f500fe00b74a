/*
 * Holds inspector values for a scene load, namely the scene name, progress label, text formats and
 * flags, but its Start, Update and OnClick bodies are empty.
 */
using UnityEngine;

public class SceneLoadAction:MonoBehaviour {
	public string sceneName;
	public UILabel progressLabel;
	public string loadingText = "LOADING {0}%";
	public string loadingPercentText = "LOADING {0}%";
	public string continueText = "CONTINUE";

	public bool async = true;
	public bool waitForClick = true;
	
	private AsyncOperation loader;
	
	void Start () {
	}
	
	void Update () {
	
	}
	
	void OnClick()
	{
	}
}
