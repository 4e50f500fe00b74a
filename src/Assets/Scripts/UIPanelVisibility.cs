/*
 * Switches named groups of UI objects on and off, with Activate showing one group and hiding all
 * others. Start copies each serialized Category into three dictionaries keyed by its name, holding
 * its objects, open actions and close actions. Every public method looks groups up there, switches
 * the objects with NGUITools.SetActive and calls Enter on the matching actions, skipping null
 * entries. current holds the name last activated, which Toggle uses to decide which way to switch.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPanelVisibility : MonoBehaviour{
    public static UIPanelVisibility Singleton;

    public Category[] categories;

    string current;

    Dictionary<string, GameObject[]> map = new Dictionary<string, GameObject[]>();
    Dictionary<string, Action[]> openMap = new Dictionary<string, Action[]>();
    Dictionary<string, Action[]> closeMap = new Dictionary<string, Action[]>();

    /// <summary>
    /// Hides and closes every other group before showing this one. An unknown name still hides the
    /// others and becomes current, then stops.
    /// </summary>
    public void Activate(string name) {
        DeactivateAll(name);
        current = name;
        GameObject[] gos;

        if (!map.ContainsKey(name))
            return;
        else
            gos = map[name];

        foreach (GameObject go in gos) {
            if (go == null)
                continue;
            NGUITools.SetActive(go, true);
        }

        foreach (Action action in openMap[name]) {
            if (action == null)
                continue;
            action.Enter();
        }
    }

    public void Deactivate(string name) {
        GameObject[] gos;

        if (!map.ContainsKey(name))
            return;
        else
            gos = map[name];

        foreach (GameObject go in gos) {
            if (go == null)
                continue;
            NGUITools.SetActive(go, false);
        }

        foreach (Action action in closeMap[name]) {
            if (action == null)
                continue;
            action.Enter();
        }
    }

    public void Toggle(string name) {
        if (current == name) {
            Deactivate(name);
            current = null;
        } else {
            Activate(name);
            current = name;
        }
    }

    public void DeactivateAll() {
        DeactivateAll(null);
        current = null;
    }

    /// <summary>
    /// Runs the close actions of every group except skip, including groups that were already
    /// hidden.
    /// </summary>
    public void DeactivateAll(string skip) {
        foreach (var pair in map) {
            if (pair.Key == skip)
                continue;
            foreach (GameObject go in pair.Value) {
                if (go == null)
                    continue;
                NGUITools.SetActive(go, false);
            }
            foreach (Action action in closeMap[pair.Key]) {
                if (action == null)
                    continue;
                action.Enter();
            }
        }
    }

    /// <summary>
    /// The first instance becomes Singleton. Dictionary.Add throws on a repeated category name, so
    /// names must be unique, and calls made before Start find no groups.
    /// </summary>
    public void Start() {
        if (Singleton == null) {
            Singleton = this;
        }
        foreach (Category category in categories) {
            map.Add(category.name, category.gameObjects);
            openMap.Add(category.name, category.onOpenActions);
            closeMap.Add(category.name, category.onCloseActions);
        }
    }

    [System.Serializable]
    public class Category {
        public string name;
        public GameObject[] gameObjects;

        public Action[] onCloseActions;
        public Action[] onOpenActions;
    }
}
