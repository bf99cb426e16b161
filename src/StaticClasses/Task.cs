/*
 * Task definition: level and prior task conditions, a task type with one parameter, and gold, gem
 * and experience rewards.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct Task
    {
        public int id;
        public int condition_level;
        public int condition_task_id;
        public int task_type_id;
        public int condition_param;
        public int reward_gold;
        public int reward_gems;
        public int reward_exp;
    }
}
