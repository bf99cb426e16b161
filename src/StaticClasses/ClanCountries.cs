/*
 * Country entry for clans: an id and a name.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct ClanCountries
    {
        public int id;
        public string name;
    }
}
