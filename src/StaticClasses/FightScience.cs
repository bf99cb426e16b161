/*
 * Fight science branches, each with a left and a right option described in short and long text.
 * Each upgrade links to its branch, may name a prerequisite upgrade, and costs magic dust at a
 * level and user level. For each side it sets hits to activate, number of targets, and damage or
 * heal.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct ScienceFight
    {
        public int id;
        public string name;
        public string description_left_short;
        public string description_left_long;
        public string description_right_short;
        public string description_right_long;
        public int condition_user_level;
        public ScienceFightUpgrade[] upgrade;
    }

    [Serializable]
    public struct ScienceFightUpgrade
    {
        public int id;
        public int science_fight_branch_id;
        public int condition_science_fight_branch_upgrade_id;
        public int condition_magic_dust;
        public int level;
        public int condition_user_level;

        public int left_hits_for_activation;
        public int left_number_of_targets;
        public int left_damage_heal_dealed;

        public int right_hits_for_activation;
        public int right_number_of_targets;
        public int right_damage_heal_dealed;
    }
}
