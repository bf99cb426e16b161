/*
 * Skill science branch with a user level requirement and upgrades. Each upgrade adds a float bonus
 * to one stat, costs gems to open, and names a prerequisite branch upgrade.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct ScienceSkill
    {
        public int id;
        public int condition_user_level;
        public ScienceSkillUpgrade[] upgrade;
    }

    [Serializable]
    public struct ScienceSkillUpgrade
    {
        public int id;
        public int science_branch_id;
        public int stat_id;
        public float stat_bonus;
        public int condition_science_branch_upgrade_id;
        public int condition_open_gems;
        public int condition_user_level;
    }
}
