/*
 * Raises the configured PlayerControleEvent either on click or once when enabled.
 */
using UnityEngine;
using System.Collections;

public class UIPlayerControle : MonoBehaviour {
    public PlayerControleEvent controle;
    public Trigger trigger = Trigger.OnEnable;
    void OnEnable() {
        if (trigger == Trigger.OnEnable)
            StartCoroutine(waitForPlayer());
    }
    /// <summary>
    /// Yields one frame at a time until the player and its car exist, so an early enable still
    /// fires once the car is ready.
    /// </summary>
    IEnumerator waitForPlayer() {
        while (GameManager.Player == null || GameManager.Player.car == null)
            yield return true;
        action();
    }
    void OnClick() {
        if (enabled && trigger == Trigger.OnClick)
            action();
    }
    void action() {
        Events.instance.Raise(controle);
    }


    public enum Trigger
    {
        OnClick,
        OnEnable,
    }
}
