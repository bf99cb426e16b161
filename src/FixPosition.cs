/*
 * Pins the object's world position to the origin in both Update and LateUpdate.
 */
using UnityEngine;

public class FixPosition : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        transform.position = Vector3.zero;
    }

    void LateUpdate()
    {
        transform.position = Vector3.zero;
    }
}
