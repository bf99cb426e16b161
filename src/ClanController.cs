/*
 * Singleton that holds clan data: the player's clan, a viewed clan, search results and join-type
 * colors. IsUserHaveClan just checks userClan for null.
 */
using UnityEngine;

/// <summary>
/// Clan logick controller
/// </summary>
public class ClanController : MonoBehaviour
{
	public Clan userClan;
	public Clan currentClan;
	public Color[] joinTypeColors;
	public Clan[] clansSearch;

	public static bool IsUserHaveClan { get => Instance.Get.userClan != null; }
	public static Singleton<ClanController> Instance = new Singleton<ClanController>();
}
