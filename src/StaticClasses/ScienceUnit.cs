/*
 * Unit science for a unit group, nested three deep: branch, upgrades, then per-upgrade stat
 * bonuses. Each upgrade has a level, a gem opening cost, a user level requirement and a
 * prerequisite upgrade id. Each bonus points back through science_unit_branch_upgrade_id.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct ScienceUnit
    {
        public int id;
        public int unit_group_id;
        public int condition_user_level;
        public ScienceUnitUpgrade[] upgrade;
    }

    [Serializable]
    public struct ScienceUnitUpgrade
    {
        public int id;
        public int science_branch_id;
        public int condition_science_branch_upgrade_id;
        public int condition_open_gems;
        public int level;
        public string name;
        public string description;
        public int condition_user_level;
        public ScienceUnitUpgradeBonus[] bonus;
    }

    [Serializable]
    public struct ScienceUnitUpgradeBonus
    {
        public int id;
        public int science_unit_branch_upgrade_id;
        public int stat_id;
        public float stat_bonus;
    }
}
