/*
 * Names the four pad directions, clockwise from Up, plus Center.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DigitalRubyShared
{
    public enum FingersDPadItem
    {
        Up,
        Right,
        Down,
        Left,
        Center
    }
}
