/*
 * Finds a PhysicMaterial's GroundMaterial by linear search; the first matching entry wins and null
 * means none matched.
 */
using UnityEngine;

namespace EVP
{
	public class GroundMaterialManager : MonoBehaviour
	{
		public GroundMaterial[] groundMaterials = new GroundMaterial[0];

		public GroundMaterial GetGroundMaterial(PhysicMaterial physicMaterial)
		{
			for (int i = 0, c = groundMaterials.Length; i < c; i++)
			{
				if (groundMaterials[i].physicMaterial == physicMaterial)
				{
					return groundMaterials[i];
				}
			}
			return null;
		}
	}
}
