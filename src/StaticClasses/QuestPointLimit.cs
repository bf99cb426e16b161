/*
 * Quest point cap for one user level.
 */
using System;

namespace StaticClasses
{
    [Serializable]
    public struct QuestPointLimit
    {
        public int id;
        public int user_level;
        public int quest_points_limit;
    }
}
