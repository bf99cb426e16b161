/*
 * MonoBehaviour whose constructor, Start and Update have empty bodies.
 */
using UnityEngine;

public class CustomSelectable : MonoBehaviour
{
    public CustomSelectable()
    {

    }

    void Start ()
    {

    }

    void Update ()
    {

    }
}
