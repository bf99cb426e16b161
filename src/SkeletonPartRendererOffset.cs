/*
 * Holds an inspector-set integer offset, with no behaviour of its own.
 */
using UnityEngine;

public class SkeletonPartRendererOffset : MonoBehaviour
{
    public int Offset;
}
