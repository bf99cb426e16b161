/*
 * Task type id with a name and description.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct TaskTypes
    {
        public int id;
        public string name;
        public string description;
    }
}
