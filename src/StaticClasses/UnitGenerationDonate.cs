/*
 * Unit generation option paid in gems, with a name and description.
 */
using System;

namespace StaticClasses
{
	[Serializable]
	public struct UnitGenerationDonate
	{
		public int id;
		public int condition_gems;
		public string name;
		public string description;
	}
}
