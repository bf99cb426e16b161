/*
 * One upgrade in a science branch: gold to open, user level needed, and a prerequisite upgrade id.
 * Its reward is a type code with a float value.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct ScienceUpgrade
    {
        public int id;
        public int science_branch_id;
        public string name;
        public string description;
        public int condition_science_branch_upgrade_id;
        public int condition_open_gold;
        public int condition_user_level;
        public int reward_type;
        public float reward_value;
    }
}
