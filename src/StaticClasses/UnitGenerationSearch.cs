/*
 * Unit search option paid in gold that requires one science branch upgrade.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct UnitGenerationSearch
    {
        public int id;
        public string name;
        public string description;
        public int condition_search_gold;
        public int condition_science_branch_upgrade_id;
    }
}
