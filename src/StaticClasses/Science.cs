/*
 * Science branch with a user level requirement and its array of ScienceUpgrade entries.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Science
    {
        public int id;
        public string name;
        public string description;
        public int condition_user_level;
        public ScienceUpgrade[] upgrade;
    }
}
