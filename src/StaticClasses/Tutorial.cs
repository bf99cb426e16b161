/*
 * Tutorial step linked to a condition step, granting gold, gems, magic dust, experience and a
 * count of one item.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Tutorial
    {
        public int id;
        public string name;
        public string description;
        public int condition_step_id;
        public int reward_gold;
        public int reward_gems;
        public int reward_magic_dust;
        public int reward_exp;
        public int reward_item_id;
        public int reward_item_count;
    }
}
