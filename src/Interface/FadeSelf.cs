/*
 * Fades an Image's alpha by one per second and deactivates the object once alpha reaches zero.
 * OnEnable does not restore alpha, so it must be raised before the object is enabled again, or the
 * object switches off on its next Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    public class FadeSelf : MonoBehaviour
    {
        private Image refImage;

        void OnEnable()
        {
            if (refImage == null)
            {
                refImage = GetComponent<Image>();
            }
        }

        void Update()
        {
            var prevColor = refImage.color;
            prevColor.a -= Time.deltaTime;
            refImage.color = prevColor;

            if (prevColor.a <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
