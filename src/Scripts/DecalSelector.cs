/*
 * Sets the decal material of the DS_Decals component on this object from the loaded clan. When a
 * ClanServerHandler in the scene reports a clan, its symbolId picks an entry from
 * GangDecalMaterials. A null clan gets a fully transparent material that is static and shared by
 * all instances.
 */
using Edelweiss.DecalSystem;
using UnityEngine;

public class DecalSelector : MonoBehaviour
{
    private ClanServerHandler serverHandler;
    private DS_Decals decalHandler;

    public static Material emptyMat;

	void Awake () 
    {
        emptyMat = new Material(Shader.Find("Transparent/Diffuse"));
        emptyMat.color = new Color(0, 0, 0, 0);

        serverHandler = (ClanServerHandler)FindObjectOfType(typeof(ClanServerHandler));

        decalHandler = GetComponent<DS_Decals>();

        if (serverHandler != null)
        {
            serverHandler.ClanLoaded += new ClanServerHandler.ClanServerEvent(serverHandler_ClanLoaded);
        }
	}

    void serverHandler_ClanLoaded(SrvClan clan)
    {
        if (clan != null) { 
            decalHandler.CurrentMaterial = serverHandler.GangDecalMaterials[clan.symbolId];
        } else {
            decalHandler.CurrentMaterial = emptyMat;
        }

      
    }

    public void setMaterial(Material mat)
    {
        decalHandler.CurrentMaterial = mat;
    }

	
    void Update()
    {
    }

    void OnDrawGizmos()
    {
        // Awake runs only in play mode, so the shared transparent material is also created here
        // for editor gizmo drawing.
        if (emptyMat == null)
        {
            emptyMat = new Material(Shader.Find("Transparent/Diffuse"));
        }
    }
}
