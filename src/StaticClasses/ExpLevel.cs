/*
 * Experience level row: the total experience for the level, its rewards, a quest group, and
 * bonuses.
 */
using System;

namespace StaticClasses
{
	[Serializable]
	public struct ExpLevel
	{
		public int id;
		public int level;
		public int total_exp;
		public int reward_gold;
		public int reward_gems;
		public int quest_group_id;
		public int reputation_bonus;
		public int defender_rating_bonus;
	}
}
