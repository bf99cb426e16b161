/*
 * Static building definition: the resources it rewards plus a list of price tiers.
 */
using UnityEngine;
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Building
    {
        public int id;
        public string name;
        public string description;
        public int reward_gold;
        public int reward_gems;
        public int reward_exp;
        public int reward_magic_dust;
        public int reward_quest_points;
        public int reward_training_points;
        /// <summary>
        /// Each tier is a BuildingsPrice linked back through building_id.
        /// </summary>
        public BuildingsPrice[] price;
    }
}
