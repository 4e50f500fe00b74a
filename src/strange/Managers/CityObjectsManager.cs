/*
 * Places a list of prefabs at a position, rotation and scale stored per entry. At runtime it
 * instantiates them a few per frame; in the editor it previews them through gizmo drawing. For the
 * preview, each prefab asset's own transform is briefly moved to the stored values, the holder
 * draws its mesh tree immediately, and the transform is put back so the asset keeps its own
 * placement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CityObjectsManager : MonoBehaviour
{
	public Material renderMaterial;
	public bool render;
	public bool renderDefaultMaterial;

	public List<CityObjectPrefabHolder> cityObjectPrefabs = new List<CityObjectPrefabHolder>();

	IEnumerator Start()
	{
		// The first frame is always skipped.
		yield return null;
		for(int i=0; i<cityObjectPrefabs.Count; i++)
		{
			if(!cityObjectPrefabs[i].isActive) continue;
			// After that, a frame is yielded before every active entry whose index is a multiple
			// of 4, such as 0, 4 and 8, so at most four entries are created between yields.
			if(i % 4 == 0) yield return null;
			cityObjectPrefabs[i].Instantiate();
		}
	}

	void OnDrawGizmos () {
		if(!render) return;
		if(!renderDefaultMaterial) renderMaterial.SetPass(0);
		for(int i=0; i<cityObjectPrefabs.Count; i++)
		{
			// Entries without a prefab are skipped here, because the transform swap below needs
			// one.
			if(!cityObjectPrefabs[i].isActive || cityObjectPrefabs[i].prefab == null) continue;

			// The prefab's own placement is saved so it can be restored after drawing. Drawing
			// reads the renderer matrices, so the prefab must sit at the stored placement while it
			// is drawn.
			Vector3 prevPosition = cityObjectPrefabs[i].prefab.transform.position;
			Vector3 prevScale = cityObjectPrefabs[i].prefab.transform.localScale;
			Quaternion prevRotation = cityObjectPrefabs[i].prefab.transform.rotation;

			cityObjectPrefabs[i].prefab.transform.position = cityObjectPrefabs[i].position;
			cityObjectPrefabs[i].prefab.transform.localScale	= cityObjectPrefabs[i].scale;
			cityObjectPrefabs[i].prefab.transform.rotation = cityObjectPrefabs[i].rotation;

			cityObjectPrefabs[i].drawMesh(cityObjectPrefabs[i].prefab.transform, renderMaterial, renderDefaultMaterial);

			cityObjectPrefabs[i].prefab.transform.position = prevPosition;
			cityObjectPrefabs[i].prefab.transform.localScale = prevScale;
			cityObjectPrefabs[i].prefab.transform.rotation = prevRotation;
		}
	}
}

[System.Serializable]
public class CityObjectPrefabHolder
{
	public GameObject prefab;
	public bool isFoldOut;
	[HideInInspector]public GameObject instance;

	public bool isActive = true;
	public Vector3 position = Vector3.zero;
	public Quaternion rotation = Quaternion.identity;
	/// <summary>
	/// The default scale is zero, so an entry left at its defaults is instantiated and previewed at
	/// zero size.
	/// </summary>
	public Vector3 scale = Vector3.zero;

	public void Instantiate()
	{
		if(instance == null)
		{
			// The instance is created at the prefab's transform and then moved to the stored
			// values, which override it.
			instance = (GameObject)GameObject.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
			instance.transform.position = position;
			instance.transform.localScale = scale;
			instance.transform.rotation = rotation;
		}
	}

	public void drawMesh(Transform _transform, Material mat, bool renderDefaultMaterial)
	{
		// An inactive object and all its children are left out of the preview.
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
