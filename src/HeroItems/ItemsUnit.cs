/*
 * Component with an empty press handler, so pressing it does nothing.
 */
using UnityEngine;

namespace HeroItems {
    public class ItemsUnit : MonoBehaviour {
        public void OnPress() {
        }
    }
}
