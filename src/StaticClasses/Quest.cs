/*
 * Quest definition: its quest point cost, a reputation bonus, min and max gold and gem rewards, a
 * magic dust chance with its value, and fixed experience.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Quest
    {
        public int id;
        public string name;
        public string description;
        public int condition_quest_points;
        public int reputation_bonus;
        public int reward_gold_min;
        public int reward_gold_max;
        public int reward_gems_min;
        public int reward_gems_max;
        public int reward_magic_dust_reward_chance;
        public int reward_magic_dust_reward_value;
        public int reward_exp;
    }
}
