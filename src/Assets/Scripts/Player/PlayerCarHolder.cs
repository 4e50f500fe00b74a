/*
 * Wraps one player car's configuration asset and its two prefabs, and builds the runtime objects
 * from them only on first access. The pattern is cloned once, and that same clone is assigned to
 * both the low-poly and the high-poly car.
 */
using System;

using UnityEngine;

[Serializable]
public class PlayerCarHolder
{
    public bool isFoldOut;
    public GameObject highPolyPrefab;
    public GameObject lowPolyPrefab;
    public PlayerCarPattern pattern;
    public bool isForSale = true;



    private Car _lowPolyCarInstance;
    private Car _highPolyCarInstance;
    private PlayerCarPattern _patternInstance;

    /// <summary>
    /// Cloning keeps runtime changes off the pattern asset. Unity's null check also rebuilds the
    /// clone if it has been destroyed.
    /// </summary>
    public PlayerCarPattern patternInstance
    {
        get
        {
            if(_patternInstance == null)
            {
                _patternInstance = UnityEngine.Object.Instantiate(pattern);
            }
           
            return _patternInstance;
        }
    }

    /// <summary>
    /// Instantiated at the origin with no rotation and named from the pattern's name, type and tier
    /// plus a "(Player)" suffix. Returns null when no low-poly prefab is set; the high-poly getter
    /// below follows the same steps.
    /// </summary>
    public Car getLowPolyCar
    {
        get
        {
            if (_lowPolyCarInstance == null && lowPolyPrefab != null)
            {
                GameObject instance = (GameObject)UnityEngine.Object.Instantiate(lowPolyPrefab, Vector3.zero, Quaternion.identity);
                instance.name = patternInstance.fullName.ToUpper() + "_" + patternInstance.type.ToString() + "_" + patternInstance.tier.ToString().ToUpper() + "(Player)";
                _lowPolyCarInstance = instance.GetComponent<Car>();
                _lowPolyCarInstance.pattern = patternInstance;
                _lowPolyCarInstance.init();
            }
            return _lowPolyCarInstance;
        }
    }

    public Car getHighPolyCar
    {
        get
        {
            if (_highPolyCarInstance == null && highPolyPrefab != null)
            {
                GameObject instance = (GameObject)UnityEngine.Object.Instantiate(highPolyPrefab, Vector3.zero, Quaternion.identity);
                instance.name = patternInstance.fullName.ToUpper() + "_" + patternInstance.type.ToString() + "_" + patternInstance.tier.ToString().ToUpper() + "(Player)";
                _highPolyCarInstance = instance.GetComponent<Car>();
                _highPolyCarInstance.pattern = patternInstance;
                _highPolyCarInstance.init();
            }
            return _highPolyCarInstance;
        }
    }

    /// <summary>
    /// Setting true also moves every MeshCollider under the low-poly car to the "Player" layer,
    /// while setting false leaves layers unchanged. Both the getter and the setter build the
    /// low-poly car if needed.
    /// </summary>
    public bool isPlayer
    {
        get
        {
            return getLowPolyCar.isPlayerCar;
        }
        set
        {
            getLowPolyCar.isPlayerCar = value;
            if (value)
            {
                foreach (MeshCollider collider in getLowPolyCar.GetComponentsInChildren<MeshCollider>())
                {
                    collider.gameObject.layer = LayerMask.NameToLayer("Player");
                }
            }
        }
    }

}
