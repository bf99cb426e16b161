/*
 * Switches its object off Duration seconds after each enable.
 */
using UnityEngine;

public class DeactivateSelf : MonoBehaviour
{
	public float Duration;

	private void OnEnable()
	{
		// Name must match Deactivate exactly.
		Invoke("Deactivate", Duration);
	}

	private void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
