/*
 * Applies sortingOrder and sortingLayerName to the MeshRenderer on Start and on each inspector
 * edit.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MeshRendererSettings : MonoBehaviour {

	public int sortingOrder;
	public string sortingLayerName;
	
	// Use this for initialization
	void Start ()
	{
		SetMeshProps();
	}
	
	void OnValidate ()
	{
		SetMeshProps();
	}
	
	void SetMeshProps ()
	{
		var meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			// Writes to the shared material, so every renderer using it gets this queue.
			meshRenderer.sharedMaterial.renderQueue = 3000;
			meshRenderer.sortingOrder = sortingOrder;
			meshRenderer.sortingLayerName = sortingLayerName;
		}
	}
}
