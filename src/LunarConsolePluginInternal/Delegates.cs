/*
 * Predicate delegates that filter reflected methods, console actions and types. A callback that
 * takes a raw native message string sits in the other namespace.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace LunarConsolePluginInternal
{
    public delegate bool ListMethodsFilter(MethodInfo method);

    /**
    * Filter predicate
    */
    internal delegate bool CActionFilter(CAction action);

    public delegate bool ReflectionTypeFilter(Type type);
}

namespace LunarConsolePlugin
{
    internal delegate void LunarConsoleNativeMessageCallback(string message);
}
