/*
 * Moves a cursor object to follow the mouse, scaled by xSens and ySens, and passes trigger enter,
 * trigger exit and left clicks on the touched collider to VRInputModule.
 */
using UnityEngine;
namespace UnityEngine.UI.Extensions
{
[AddComponentMenu("UI/Extensions/VR Cursor")]
public class VRCursor : MonoBehaviour
{
	public float xSens,
				 ySens;

	Collider currentCollider;

	void Update()
	{
		transform.position = new Vector3(Input.mousePosition.x * xSens, Input.mousePosition.y * ySens - 1, transform.position.z); // the 1 is half the hieght of the UI canvas, so the cursor sits centered on the user's point of view.
		VRInputModule.cursorPosition = transform.position;
		// A click submits only while currentCollider is set, and any trigger exit clears it.
		if(Input.GetMouseButtonDown(0) && currentCollider)
		{
			VRInputModule.PointerSubmit(currentCollider.gameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		VRInputModule.PointerEnter(other.gameObject);
		currentCollider = other;
	}

	void OnTriggerExit(Collider other)
	{
		VRInputModule.PointerExit(other.gameObject);
		currentCollider = null; 
	}
}
}
