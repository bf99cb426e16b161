/*
 * Each LateUpdate passes the target camera's world x to every parallax object, so they follow the
 * camera after it has moved that frame.
 */
using UnityEngine;

public class CapitalParallax : MonoBehaviour 
{
    [SerializeField]
    ParallaxObject[] parallaxObjects;
    [SerializeField]
    private Transform targetCamTransform;

    // Update is called once per frame
    void LateUpdate()
    {
        for (int i = 0; i < parallaxObjects.Length; i++)
            parallaxObjects[i].UpdateParallax(targetCamTransform.position.x);
    }
}
