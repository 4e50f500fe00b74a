/*
 * Shows and hides a modal sprite in response to ShowUIModalEvent and HideUIModalEvent, listening
 * only while enabled. Showing applies the event's opacity as alpha before activating the sprite
 * through NGUITools.
 */
using UnityEngine;

public class UIModal : MonoBehaviour {
	public UISprite modal;
	
	private void OnEnable() {
		Events.instance.AddListener<ShowUIModalEvent>(OnShowUIModal);
		Events.instance.AddListener<HideUIModalEvent>(OnHideUIModal);
	}
	
	private void OnDisable() {
		Events.instance.RemoveListener<ShowUIModalEvent>(OnShowUIModal);
		Events.instance.RemoveListener<HideUIModalEvent>(OnHideUIModal);
	}
	
	private void OnShowUIModal(ShowUIModalEvent e) {
		modal.alpha = e.opacity;
		NGUITools.SetActive(modal.gameObject, true);
	}
	
	private void OnHideUIModal(HideUIModalEvent e) {
		NGUITools.SetActive(modal.gameObject, false);
	}
}
