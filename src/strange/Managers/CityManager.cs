/*
 * Spawns a list of prefabs at the position and rotation stored on each prefab, spreading the work
 * over several frames, and previews them in the editor through gizmo drawing. CityManager owns the
 * list and drives both paths. CityPrefabHolder does the work for each entry: it creates at most
 * one instance and draws the prefab's mesh tree immediately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CityManager : MonoBehaviour
{
	public List<CityPrefabHolder> cityPrefabs;
	public Material renderMaterial;

	public bool render;
	public bool renderDefaultMaterial;
	public int divideIntoFramesCount = 4;
	/// <summary>
	/// Batch size for Start. With 10 prefabs and 4 frames it is 10 / 4 = 2, so a frame is yielded
	/// before index 0, 2, 4 and so on. With fewer prefabs than frames it floors to 1, which yields
	/// before every active entry.
	/// </summary>
	private int getDevidedValue {
		get {
			return Mathf.Max(1, cityPrefabs.Count / divideIntoFramesCount);
		}
	}

	IEnumerator Start()
	{
		// With a frame count of 1 nothing yields, so every active entry is instantiated in the
		// first frame.
		if(divideIntoFramesCount != 1) yield return null;
		for(int i=0; i<cityPrefabs.Count; i++)
		{
			// Inactive entries are skipped before the batch check, so an inactive entry at a batch
			// index causes no yield.
			if(!cityPrefabs[i].isActive) continue;
			if(i % getDevidedValue == 0 && divideIntoFramesCount != 1) yield return null;
			cityPrefabs[i].Instantiate();
		}
		yield return null;
	}

	void OnDrawGizmos () {
		if(!render) return;
		// A custom material is bound once for all meshes; otherwise drawMesh binds each renderer's
		// own shared material before each mesh.
		if(!renderDefaultMaterial) renderMaterial.SetPass(0);
		for(int i=0; i<cityPrefabs.Count; i++)
		{
			if(!cityPrefabs[i].isActive) continue;
			cityPrefabs[i].drawMesh(cityPrefabs[i].prefab.transform, renderMaterial, renderDefaultMaterial);
		}
	}
}

[System.Serializable]
public class CityPrefabHolder
{
	public GameObject prefab;
	[HideInInspector]public GameObject instance;

	public bool isActive = true;

	public void Instantiate()
	{
		// The null check makes repeated calls create only one instance per entry.
		if(instance == null)
		{
			instance = (GameObject)GameObject.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
		}
	}

	public void drawMesh(Transform _transform, Material mat, bool renderDefaultMaterial)
	{
		// Returning here skips an inactive object and its whole subtree, since the recursion into
		// children comes after this check.
		if(!_transform.gameObject.activeSelf) return;
		
		MeshFilter[] meshes = _transform.GetComponents<MeshFilter>();
		foreach(MeshFilter meshFilter in meshes)
		{
			if(renderDefaultMaterial) meshFilter.GetComponent<Renderer>().sharedMaterial.SetPass(0);
			Graphics.DrawMeshNow(meshFilter.sharedMesh, meshFilter.GetComponent<Renderer>().localToWorldMatrix);
		}

		//recursively draw mesh of all child meshes
		foreach( Transform _child in _transform ) drawMesh(_child, mat, renderDefaultMaterial);
	}

}
