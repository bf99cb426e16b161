/*
 * Keeps a serialized text reference and has no behaviour of its own.
 */
using UnityEngine;
using TMPro;

public class StatAnim : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

}
