/*
 * Keeps one persistent object across scene loads. On its first Awake it instantiates each prefab
 * as its child and records the copies in buffer. Later instances destroy themselves, so the
 * prefabs are created once.
 */
using UnityEngine;
using System.Collections.Generic;

public class DontDestroyObjectsOnLoad : MonoBehaviour
{
    public GameObject[] prefabs;

    public List<GameObject> buffer;

    public static DontDestroyObjectsOnLoad Singleton { get; private set; }

    void Awake()
    {
        if (Singleton == null)
        {
            Singleton = this;
            DontDestroyOnLoad(this.gameObject);

            for(int i=0; i<prefabs.Length; i++)
            {
                GameObject prefab = Instantiate(prefabs[i]) as GameObject;
                prefab.transform.parent = this.transform;

                buffer.Add(prefab);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
