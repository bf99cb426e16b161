/*
 * Handler that receives native message data as a dictionary of string keys and values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LunarConsolePlugin
{
    internal delegate void LunarConsoleNativeMessageHandler(IDictionary<string, string> data);
}
