/*
 * Gives the mesh renderer its own material copy in Awake.
 */
using UnityEngine;

public class CloneMaterialOnStart : MonoBehaviour 
{
	void Awake () 
	{
		GetComponent<MeshRenderer>().material = Instantiate<Material>(GetComponent<MeshRenderer>().material);
    }
}
