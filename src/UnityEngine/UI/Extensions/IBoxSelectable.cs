/*
 * Box selection contract: flags for the current and pending selection state, plus the object's
 * transform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// Interface IBoxSelectable for objects that need to be known as being able to be box selected.
	/// </summary>
	public interface IBoxSelectable
	{
		bool selected { get; set; }

		bool preSelected { get; set; }
		
		Transform transform { get; }
	}
}
