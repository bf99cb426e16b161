/*
 * Named constant whose value is stored as a float.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Constants
    {
        public int id;
        public string name;
        public float value;
    }
}
