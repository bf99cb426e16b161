/*
 * Shows a clan war. When the server raises OnClanWarUpdate, members of both clans are merged into
 * one list sorted by glory. Each recorded fight then adds a win or loss to its attacker and
 * defender and one count to the attacker's clan, and the totals fill two progress bars, the score
 * text and one pooled card per member. Opening the window asks the server for fresh data, and the
 * whole display is rebuilt from scratch on every response.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClanWarWindow : MonoBehaviour
{
    [SerializeField]
    private ClanWarData myClanData;
    [SerializeField]
    private ClanWarData otherClanData;
    [SerializeField]
    private TextMeshProUGUI score;
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private Transform container;

    /// <summary>
    /// Serialized so its three UI references can be assigned per clan in the inspector; myClanData
    /// and otherClanData are two copies of it.
    /// </summary>
    [Serializable]
    private struct ClanWarData
    {
        [SerializeField]
        private TextMeshProUGUI clanName;
        [SerializeField]
        private TextMeshProUGUI outOf;
        [SerializeField]
        private Image warsFill;

        public void SetData(string clanName, int matchesPlayed, int matchesTotal)
        {
            this.clanName.text = clanName;
            // The float cast keeps the division fractional: 6 of 12 fights gives a fill of 0.5,
            // where integer division would give 0.
            warsFill.fillAmount = (float)matchesPlayed / matchesTotal;
            outOf.text = MutableString.Start.Add(matchesPlayed).Add("/").Add(matchesTotal).ToString();
        }
    }

    public class ClanWarUserData : IComparable<ClanWarUserData>
    {
        public ClanWarUserData(int iD, string userName, int glory)
        {
            ID = iD;
            UserName = userName;
            Wins = 0;
            Loses = 0;
            Glory = glory;
        }

        public int ID
        {
            get; private set;
        }
        public string UserName
        {
            get; private set;
        }
        public int Wins
        {
            get; private set;
        }
        public int Loses
        {
            get; private set;
        }
        public int Glory
        {
            get; private set;
        }

        public void AddWinLoose(bool isWin)
        {
            if (isWin)
                Wins++;
            else
                Loses++;
        }

        public int CompareTo(ClanWarUserData other)
        {
            // The arguments are reversed so List.Sort orders by descending glory: a member with
            // 300 glory comes before one with 120.
            return other.Glory.CompareTo(Glory);
        }
    }

    /// <summary>
    /// Keeps ids as a parallel list where ids[i] is always users[i].ID, so a user ID can be turned
    /// into a list position.
    /// </summary>
    private class ClanWarUsersArray
    {
        private List<ClanWarUserData> users = new List<ClanWarUserData>();
        private List<int> ids = new List<int>();

        public int Count
        {
            get
            {
                return users.Count;
            }
        }

        public ClanWarUsersArray()
        {

        }

        public void AddUser(ClanWarUserData clanWarUser)
        {
            users.Add(clanWarUser);
            ids.Add(clanWarUser.ID);
        }

        public void SortArray()
        {
            // Sorting reorders users only, so ids is rebuilt afterwards to restore the index match
            // that GetUserByID depends on.
            ids = new List<int>();
            users.Sort();
            for (int i = 0; i < users.Count; i++)
                ids.Add(users[i].ID);
        }

        public ClanWarUserData this[int index]
        {
            get
            {
                return users[index];
            }
        }
        public ClanWarUserData GetUserByID(int id)
        {
            // An ID that was never added makes IndexOf return -1 and the indexer throw; with
            // duplicate IDs the first match wins.
            return users[ids.IndexOf(id)];
        }
    }

    private Pool<ClanWarMemberCard> pool;

    private void Awake()
    {
        ServerController.OnClanWarUpdate += UpdateWindow;

        pool = new Pool<ClanWarMemberCard>(prefab, container, 10);
    }

    private void OnDestroy()
    {
        ServerController.OnClanWarUpdate -= UpdateWindow;
    }

    private void OnEnable()
    {
        // The response comes back through OnClanWarUpdate, which Awake has already subscribed,
        // since Awake runs before the first OnEnable.
        ServerController.Instance.Get.UpdateClanWar();
    }

    private void UpdateWindow()
    {
        ClanWarUsersArray usersArray = new ClanWarUsersArray();
        int[] clansFights = new int[2];
        AddUsersToArray(usersArray, ClanController.Instance.Get.userClan.members);
        AddUsersToArray(usersArray, ClanWarController.Instance.Get.EnemyClan.members);
        usersArray.SortArray();
        ProcessClanWarFights(usersArray, clansFights);
        // The bar total is all members minus one, times the clan's size: with 5 and 4 members
        // membersTotal is 9, giving totals of 8*5 = 40 and 8*4 = 32.
        int membersTotal = ClanController.Instance.Get.userClan.members.Length + ClanWarController.Instance.Get.EnemyClan.members.Length;
        myClanData.SetData(ClanController.Instance.Get.userClan.clanName,
            clansFights[0],
            (membersTotal - 1) * ClanController.Instance.Get.userClan.members.Length);
        otherClanData.SetData(ClanWarController.Instance.Get.EnemyClan.clanName,
            clansFights[1],
            (membersTotal - 1) * ClanWarController.Instance.Get.EnemyClan.members.Length);
        UpdateCards(usersArray);

        //Счет
        int yourScore = ClanWarController.Instance.Get.UserClanWar.clan_1_id == ClanController.Instance.Get.userClan.ID ?
            ClanWarController.Instance.Get.UserClanWar.clan_1_score : ClanWarController.Instance.Get.UserClanWar.clan_2_score;
        // Uses the opposite test from yourScore, so the two values always come from different
        // score fields of UserClanWar.
        int otherScore = ClanWarController.Instance.Get.UserClanWar.clan_1_id != ClanController.Instance.Get.userClan.ID ?
            ClanWarController.Instance.Get.UserClanWar.clan_1_score : ClanWarController.Instance.Get.UserClanWar.clan_2_score;
        score.text = MutableString.Start.Add(yourScore).Add(":").Add(otherScore).ToString();
    }

    private void AddUsersToArray(ClanWarUsersArray clanWarUsersArray, User[] members)
    {
        for(int i = 0; i < members.Length; i++)
        {
            clanWarUsersArray.AddUser(new ClanWarUserData(members[i].ID, members[i].name, members[i].glory));
        }
    }

    private void ProcessClanWarFights(ClanWarUsersArray clanWarUsersArray, int[] clansFights)
    {
        ServerResponces.ClanWarFight[] fights = ClanWarController.Instance.Get.ClanWarFights;
        List<int> yourClanMembers = new List<int>();
        // Bounded by MembresCount while indexing members, so MembresCount must not exceed
        // members.Length.
        for(int i = 0; i < ClanController.Instance.Get.userClan.MembresCount; i++)
        {
            yourClanMembers.Add(ClanController.Instance.Get.userClan.members[i].ID);
        }
        // Runs to ClanWarController.ClanWarFightsCount rather than fights.Length, so that count
        // must not exceed the array size.
        for(int i = 0; i < ClanWarController.ClanWarFightsCount; i++)
        {
            bool isWin = fights[i].is_win == 1;
            // is_win is read from the attacker's side: 1 gives the attacker a win and the defender
            // a loss; any other value does the reverse.
            clanWarUsersArray.GetUserByID(fights[i].attacker_user_id).AddWinLoose(isWin);
            clanWarUsersArray.GetUserByID(fights[i].defender_user_id).AddWinLoose(!isWin);
            // Only the attacker's clan is counted, index 0 for the player's clan and 1 otherwise,
            // so each fight adds exactly one to one bar.
            clansFights[yourClanMembers.Contains(fights[i].attacker_user_id) ? 0 : 1]++;
        }
    }

    private void UpdateCards(ClanWarUsersArray clanWarUsersArray)
    {
        pool.CheckSize(clanWarUsersArray.Count);
        for (int i = 0; i < clanWarUsersArray.Count; i++)
        {
            // Cards are filled in sorted order, so the first card shows the member with the most
            // glory.
            pool[i].UpdateCard(clanWarUsersArray[i]);
        }
        pool.DeactNonActive();
    }

    public void SearchOpponent()
    {
        ServerController.Instance.Get.SearchClanWarFight();
    }
}
