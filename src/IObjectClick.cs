/*
 * Declares a single Pressed callback for objects that react to clicks.
 */
using UnityEngine;

public interface IObjectClick
{
    void Pressed();
}
