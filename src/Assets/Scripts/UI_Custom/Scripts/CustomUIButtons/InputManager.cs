/*
 * Holds the shared static Desktop and Gamepad input objects and a cache of Tap objects keyed by
 * index. getTap creates, initialises and stores a Tap the first time an index is requested.
 * LateUpdate then updates every cached Tap once per frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public static InputManager Singleton { get; private set; }
    public static Desktop desktop = new Desktop();
    public static Gamepad gamepad = new Gamepad();
    static Dictionary<int, Tap> _taps = new Dictionary<int, Tap>();

    void Awake()
    {
        Singleton = this;
    }

    public static Tap getTap(int _index)
    {
        if (!_taps.ContainsKey(_index))
        {
            var tap = new Tap();
            tap.init(_index);
            _taps.Add(_index, tap);
        }

        return _taps[_index];
    }

    void LateUpdate()
    {
        foreach (Tap tap in _taps.Values)
        {
            tap.update();
        }
    }
}
