/*
 * On click, leaves a persistent RedirectOnSceneLoad that opens toPage after the next scene load;
 * this method does not start a load itself.
 */
using UnityEngine;

public class UIRedirectAfterSceneLoad : MonoBehaviour 
{
	public bool goToPreviousPage = false;
	public string toPage = "main_menu";
	public string toggleToPage = string.Empty;

	public void OnClick()
	{
		GameObject go = new GameObject("Redirect After Scene Load");
		RedirectOnSceneLoad roc = go.AddComponent<RedirectOnSceneLoad>();
		roc.toPage = toPage;
	}
}
