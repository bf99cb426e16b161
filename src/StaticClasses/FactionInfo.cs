/*
 * Faction id with a display name and description.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct FactionInfo
    {
        public int id;
        public string name;
        public string description;
    }
}
