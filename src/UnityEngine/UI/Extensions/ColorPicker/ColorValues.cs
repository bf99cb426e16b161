/*
 * Color channels a picker can edit: RGBA plus hue, saturation and value.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions.ColorPicker
{
  public enum ColorValues
  {
    R,
    G,
    B,
    A,
    Hue,
    Saturation,
    Value
  }
}
