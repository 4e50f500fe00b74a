// Stand-in for the Edelweiss Decal System's DS_Decals component as the game uses it: it holds the material
// its decals are drawn with; nothing is drawn.
using UnityEngine;

namespace Edelweiss.DecalSystem
{
	public class DS_Decals : MonoBehaviour
	{
		public Material CurrentMaterial { get; set; }
	}
}
