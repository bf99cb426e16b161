/*
 * Copies the chosen sorting layer and order onto the MeshRenderer, but only when UpdateMesh runs,
 * for example from the context menu.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SetMeshSorting : MonoBehaviour
{
	public string SortingLayer;
	public int SortingOrder;

	void Start()
	{
	
	}

	void Update()
	{
	
	}

	[ContextMenu("Update mesh")]
	public void UpdateMesh()
	{
		GetComponent<MeshRenderer>().sortingLayerName = SortingLayer;
		GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
	}
}
