/*
 * A MonoBehaviour whose Start and Update callbacks do nothing.
 */
using UnityEngine;
using GenWorld;

public class TestingInspector : MonoBehaviour {
    void Start () {
    }

    void Update () {
    }
}
