/*
 * Language entry: id, display name and code.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Languages
    {
        public int id;
        public string name;
        public string code;
    }
}
