/*
 * Personal raid reward: HP package, gold tax percent, experience and magic dust.
 */
using System;

namespace StaticClasses
{
	[Serializable]
	public struct RaidPersonal
	{
		public int id;
		public int raid_id;
		public int reward_hp_package;
		public float gold_tax_percent;
		public int user_exp;
		public int magic_dust;
	}
}
