/*
 * Groups the user's quests by quest group. AddQuestGroup attaches the static group definition.
 * UpdateQuests then passes the full server quest list to every group, and each group keeps only
 * the quests its static group contains, sorted by quest_id. GetQuestGroup and ExistQuestsInGroup
 * look groups up by position qgID - 1, so groups must be added in ID order starting at 1, while
 * IsQuestGroupExists searches the stored qgID.
 */
using ServerResponces;
using System.Collections.Generic;
using UnityEngine;

public class QuestData
{
    public class QuestGroups
    {
        public int qgID;
        public int reputation;
        public StaticClasses.QuestGroup StaticQG { get; set; }   
        /// <summary>
        /// Starts before the first quest, so the first forward step gives index 0 and the first
        /// backward step gives the last quest.
        /// </summary>
        private int activeQuestIndex = -1;
        
        private List<UserQuest> quests;

        /// <summary>
        /// Replaces the previous list entirely. StaticQG must already be set, as AddQuestGroup
        /// does.
        /// </summary>
        public void UpdateQuests(UserQuest[] quests)
        {
            this.quests = new List<UserQuest>();
            for (int i = 0; i < quests.Length; i++)
            {
                if (StaticQG.HaveQuestID(quests[i].quest_id))
                {
                    this.quests.Add(quests[i]);
                }
            }

            this.quests.Sort((UserQuest x, UserQuest y) => { return x.quest_id.CompareTo(y.quest_id); } );
        }

        public UserQuest GetQuestByQuestID(int questID)
        {
            for (int i = 0; i < quests.Count; i++)
            {
                if (quests[i].quest_id == questID)
                {
                    return quests[i];
                }
            }

            return null;
        }
        
        public UserQuest GetQuestByUserQuestID(int userQuestID)
        {
            for (int i = 0; i < quests.Count; i++)
            {
                if (quests[i].id == userQuestID)
                {
                    return quests[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Steps through the quests and wraps around at both ends, e.g. stepping back from index 0
        /// of 5 quests gives 4. A group without quests gives null.
        /// </summary>
        public UserQuest GetNextQuest(bool isForward)
        {
            activeQuestIndex += isForward ? 1 : -1;
            if(activeQuestIndex >= quests.Count) activeQuestIndex = 0;
            if(activeQuestIndex <  0) activeQuestIndex = quests.Count-1;
            return quests.Count > 0 ? quests[activeQuestIndex] : null;
        }

        public int QuestCount{get{return quests.Count;}}
    }
    
    private List<QuestGroups> userQuestGroups = new List<QuestGroups>();

    public bool IsQuestGroupExists(int groupID)
    {
        for (int i = 0; i < userQuestGroups.Count; i++)
        {
            if (userQuestGroups[i].qgID == groupID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only IDs up to the group count are looked up; with three groups, qgID 4 gives 0.
    /// </summary>
    public int ExistQuestsInGroup(int qgID)
    {
        return userQuestGroups.Count >= qgID ? userQuestGroups[qgID - 1].QuestCount : 0;
    }

    public void AddQuestGroup(QuestGroups qg)
    {
        // Static quest groups are indexed by qgID, so the group's qgID must be present there.
        qg.StaticQG = StaticData.Instance.Get.questGroups[qg.qgID];
        userQuestGroups.Add(qg);
    }

    public void ClearQG() { userQuestGroups.Clear(); }

    public QuestGroups GetQuestGroup(int qgID)
    {
        return userQuestGroups[qgID - 1];
    }

    /// <summary>
    /// Searches the groups in order and returns the first match.
    /// </summary>
    public UserQuest GetQuest(int questID)
    {
        for (int i = 0; i < userQuestGroups.Count; i++)
        {
            if (userQuestGroups[i].GetQuestByQuestID(questID) != null)
            {
                return userQuestGroups[i].GetQuestByQuestID(questID);
            }
        }

        return null;
    }

    public void UpdateQuests(UserQuest[] quests)
    {
        for (int i = 0; i < userQuestGroups.Count; i++)
        {
            userQuestGroups[i].UpdateQuests(quests);
        }
    }
}
