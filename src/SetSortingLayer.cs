/*
 * At Awake, gives the MeshRenderer and LineRenderer on this GameObject the same sorting layer and
 * order, so both must be present.
 */
using UnityEngine;

public class SetSortingLayer : MonoBehaviour {

	[SerializeField] int SortingOrder;
	[SerializeField] string SortingLayerName = "Default";

	void Awake () {
		gameObject.GetComponent<MeshRenderer> ().sortingLayerName = SortingLayerName;
		gameObject.GetComponent<MeshRenderer> ().sortingOrder = SortingOrder;
		gameObject.GetComponent<LineRenderer> ().sortingLayerName = SortingLayerName;
		gameObject.GetComponent<LineRenderer> ().sortingOrder = SortingOrder;
	}
}
