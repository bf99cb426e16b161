/*
 * Numbers per unit level for a normal skill and a superhit: hits to activate, number of targets,
 * and damage or heal.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Skills
    {
        public int id;
        public int unit_level_id;
        public int skill_hits_for_activation;
        public int skill_number_of_targets;
        public float skill_damage_heal_dealed;
        public int superhit_hits_for_activation;
        public int superhit_number_of_targets;
        public float superhit_damage_heal_dealed;
    }
}
