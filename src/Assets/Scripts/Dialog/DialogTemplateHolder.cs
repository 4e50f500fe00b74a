/*
 * Pairs a dialog ID with a prefab. init instantiates the prefab under the given parent, names the
 * copy after prefab and ID, and stamps the ID onto its Dialog component, which dialog then
 * returns. dialog is null before init.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogTemplateHolder
{
    public string dialogID;
    public GameObject dialogPrefab;

    private Dialog _dialog;
    public Dialog dialog
    {
        get { return _dialog; }
    }
    public void init(Transform _parent)
    {
        GameObject _templateHolder = GameObject.Instantiate(dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        _templateHolder.name = dialogPrefab.name + "(" + dialogID + ")";
        _dialog = _templateHolder.GetComponent<Dialog>();
        _dialog.ID = dialogID;
        _templateHolder.transform.parent = _parent;
        _templateHolder.transform.localScale = Vector3.one;
        _templateHolder.transform.localPosition = Vector3.zero;
    }
}
