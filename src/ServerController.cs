/*
 * Sends game actions to one HTTP server and applies the JSON replies to the client's data. Each
 * public method builds a form with ServerMessageBuilder, whose first field is the command id, and
 * passes it to the Request coroutine. Request posts the form, repeats the post after a transport
 * error, and then calls the matching callback with the reply text and that command. Callbacks
 * first run the reply through CheckError, then feed its sections to DataParser and raise static
 * events or open windows. Start sets the required order: handshake, then login or register, which
 * stores the auth key that later builders send. A few fields carry state from a request to its
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;

public class ServerController : MonoBehaviour {

    /// <summary>
    /// Read every time Request builds a post, so each request goes to the GAME_SERVER environment
    /// variable if it is set, and to the DEV_SERVER_IP constant otherwise.
    /// </summary>
    public string CurServer {
        get {
            return Environment.GetEnvironmentVariable ("GAME_SERVER") ?? DEV_SERVER_IP;
        }
    }


    /// <summary>
    /// Static access through the Instance singleton, so the nested builder can read the key without
    /// a reference to this component. It is empty until LoginCB stores the key from a login reply.
    /// </summary>
    public static string AuthKey {
        get {
            return Instance.Get.authKey;
        }
    }

    /// <summary>
    /// Filled only by LoginCB. Every builder created with isUseAuthKey left at true sends this
    /// value, so such requests must not start before login succeeds.
    /// </summary>
    private string authKey = string.Empty;

    /// <summary>
    /// Collects the POST fields for one request. It also keeps a log string with secret values
    /// masked and records the command id that Request passes back to the callback.
    /// </summary>
    private class ServerMessageBuilder {
        /// <summary>
        /// Grows as "key:value;" pairs for logging. The auth_key and security_key values are
        /// written as *** instead of their real text.
        /// </summary>
        public string requestText = string.Empty;
        private WWWForm form = null;
        /// <summary>
        /// Holds each distinct "key:value" pair. Its only role in the shown code is its Count,
        /// which is zero only while the first field is being added.
        /// </summary>
        private List<string> DataForm = new List<string> ();
        private string command = string.Empty;

        public WWWForm Form {
            get  {
                return form;
            }
        }

        public string CurCommand {
            get  {
                return command;
            }
        }

        /// <summary>
        /// Always adds cmd_id first, which makes the command id the value stored in command.
        /// Authenticated requests then add user_id and auth_key, which calls PlayerData.Instance
        /// and the stored key. Handshake, login and register pass false and send security_key
        /// instead, because no auth key exists yet at that point.
        /// </summary>
        public ServerMessageBuilder (string cmd, bool isUseAuthKey = true) {
            form = new WWWForm ();
            Add ("cmd_id", cmd);
            if (isUseAuthKey) {
                Add ("user_id", PlayerData.Instance.ID).Add ("auth_key", AuthKey);
            }
            else {
                Add ("security_key", "SECURITY_KEY_PLACEHOLDER");
            }
        }
        /// <summary>
        /// Turns the int into text and uses the string overload, so numeric fields go through the
        /// same logging and command capture.
        /// </summary>
        public ServerMessageBuilder Add (string key, int value) {
            Add (key, value.ToString ());
            return this;
        }

        /// <summary>
        /// The first call on an empty builder stores its value as the command. The constructor
        /// always adds cmd_id first, so new ServerMessageBuilder("clan_list") reports "clan_list"
        /// as its command.
        /// </summary>
        public ServerMessageBuilder Add (string key, string value) {
            if (DataForm.Count == 0) {
                command = value;
            }

            form.AddField (key, value);

            // The masking is chosen per key, so only these two keys are hidden in the log. Every
            // other value, chat messages and names included, is logged as is.
            requestText += key + ":" + (key == "auth_key" || key == "security_key" ? "***" : value) + ";";
            string entry = key + ":" + value;
            // The form field is added even when the same pair was already added; only this
            // bookkeeping list skips duplicates.
            if (!DataForm.Contains (entry)) {
                DataForm.Add (entry);
            }
            return this;
        }
    }


    /// <summary>
    /// Shared accessor for this component. The static AuthKey property reads the key through it.
    /// </summary>
    public static Singleton<ServerController> Instance = new Singleton<ServerController> ();

    private const string DEV_SERVER_IP = "http://203.0.113.10";

    /// <summary>
    /// Turns each section of a reply into client data. Almost every callback relies on it, so it
    /// must be assigned before the first reply comes back.
    /// </summary>
    public DataParser dataParser;

    public LoadingController loadController;

    [SerializeField]
    private ServerLoaderCanvas loadIndicator;

    /// <summary>
    /// When not empty, BeginLoginSimpleID parses it as an int and logs in with it instead of the
    /// saved ID. A value that is not an integer makes int.Parse throw.
    /// </summary>
    public string FakeUserID;

    /// <summary>
    /// Static events raised by the callbacks below. Where a callback calls Invoke directly with no
    /// null check, the event needs at least one subscriber before that reply arrives, or the call
    /// throws NullReferenceException.
    /// </summary>
    public static Action<Unit[], int> OnUnitHired;
    public static Action<Unit> OnUnitUpdated;
    public static Action OnQuestUpdate;
    public static Action OnClansFounded;
    public static Action OnClanProfileUpdate;
    public static Action OnLeaguesUpdated;
    public static Action OnCityBuilded;
    public static Action<bool> OnTaxCollected;
    public static Action OnPositionSaved;
    public static Action OnScienceUpdate;
    public static Action<BattleType> OnBattleStart;
    public static Action<bool> OnRaidUpdate;
    public static Action OnCheckEventList;
    public static Action<ServerResponces.ChatServiceMessage[], bool, bool> OnServiceMessageUpdate;
    public static Action OnUserProfileGet;
    public static Action OnClanWarMapUpdate;
    public static Action OnClanWarUpdate;
    public static Action OnItemCrafted;
    public static Action OnEndedLeagueUpdate;
    public static Action OnStoryAnswerSended;
    /// <summary>
    /// Set by every finish call before its request is sent, and read by that request's callback to
    /// pick the reward screen. Since it is one shared field, the last finish call sets its value.
    /// </summary>
    private bool isBattleWin;
    /// <summary>
    /// Holds the unit passed to SellHero until SellHeroCB removes it. Like isBattleWin, it holds
    /// the most recent call's value.
    /// </summary>
    Unit tempUnit;
    private int startedQuestServerID;

    /// <summary>
    /// Stops the screen from sleeping and creates a fresh PlayerData before any Start runs.
    /// DontDestroyOnLoad keeps this object alive across the LoadMainScene and ReloadMainScene calls
    /// that the callbacks make.
    /// </summary>
    private void Awake () {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        PlayerData.Instance = new PlayerData ();
        DontDestroyOnLoad (gameObject);
    }

    /// <summary>
    /// Finds the loader before Connect, because BeginLogin and LoginCB call it. It also binds the R
    /// cheat key to SetResources and then starts the handshake.
    /// </summary>
    private void Start () {
        loadController = FindObjectOfType<LoadingController>();
        CheatManager.Instance.AddCheat("ADD RES", KeyCode.R, () => SetResources());
        Connect ();
    }

    private bool CheckInternetConnection () {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Every request in this class goes through here. The coroutine runs on this component, so a
    /// request stops if the object is disabled or destroyed.
    /// </summary>
    void StartSend (ServerMessageBuilder m, Action<string, string> cb) {
        StartCoroutine (Request (m, cb));
    }

    /// <summary>
    /// Does nothing when the device reports no network, and nothing here retries later. The
    /// handshake sends the static data version, a fixed client version of 1 and the saved
    /// localization version. It uses no auth key, because no login has happened yet.
    /// </summary>
    public void Connect () {
        if (CheckInternetConnection ()) {
            ServerMessageBuilder challengeMsg = new ServerMessageBuilder ("hi", false).Add ("static_version", StaticData.Instance.Get.GetStaticVersion ()).Add ("client_version", 1).Add ("locale_version", PlayerPrefsController.LocalizationVersion);
            StartSend (challengeMsg, ConnectOk);
        }
    }

    /// <summary>
    /// Parsing of static data and language only starts after the server accepts the handshake. On
    /// an error reply, CheckError passes the code to HandleError, which starts a download for codes
    /// 102 and 104.
    /// </summary>
    void ConnectOk (string result, string command) {
        if (!CheckError (result)) {
            StaticData.Instance.Get.StartParseStatic ();
            LocalizationController.Instance.StartParseLang (PlayerPrefsController.Language);
            BeginLogin ();
        }
    }

    public void SetUserName (string name) {
        StartSend (new ServerMessageBuilder ("user_set_name").Add ("name", name), SetUserNameCB);
    }

    void SetUserNameCB (string result, string command) {
        
    }

    public void BeginLogin () {
        loadController.SetLoadingStep (3);
        BeginLoginSimpleID ();
    }

    /// <summary>
    /// Picks the account in this order: FakeUserID when set, then the ID saved in PlayerPrefs, and
    /// otherwise a new registration. RegisterCB saves the new ID, so the next launch takes the
    /// second branch.
    /// </summary>
    void BeginLoginSimpleID () {
        if (FakeUserID != string.Empty) {
            PlayerData.Instance.ID = int.Parse (FakeUserID);
            LoginSimple (PlayerData.Instance.ID);
            return;
        }

        if (PlayerPrefsController.CheckKey ("user_id")) {
            PlayerData.Instance.ID = PlayerPrefsController.PlayerID;
            LoginSimple (PlayerData.Instance.ID);
        }
        else {
            RegisterSimple ();
        }
    }

    /// <summary>
    /// Sent without an auth key, because this request is the one that returns the key.
    /// </summary>
    public void LoginSimple (int ID) {
        StartSend (new ServerMessageBuilder ("login", false).Add ("user_id", ID.ToString ()), LoginCB);
    }

    /// <summary>
    /// Stores the auth key before anything else, since the SetUserName request just below builds an
    /// authenticated form that reads it. Each gamestate section is then parsed. clan_war,
    /// tournament and tutorial are parsed only when present; the rest are parsed every time. The
    /// main scene loads only after all of them are parsed.
    /// </summary>
    void LoginCB (string result, string command) {
        if (!CheckError (result)) {
            var js = SimpleJSON.JSON.Parse (result);
            authKey = (string) js["auth_key"];
            if (js["gamestate"]["user_model"]["name"].Value == string.Empty) {
                // An account with an empty name gets a default one, for example "Player42" for ID
                // 42. The request is sent in the background, and this method does not wait for it.
                SetUserName ("Player" + PlayerData.Instance.ID);
            }
            js = js["gamestate"];
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseUserUnits (js["units"]);
            dataParser.ParseUserCities (js["cities"]);
            dataParser.ParseUserBuildings (js["buildings"]);
            dataParser.ParseUserQuests (js["quests"]);
            dataParser.ParseUserClan (js["clan_model"]);
            dataParser.ParseQuestGroups (js["quest_groups"]);
            dataParser.ParseUserAchievments (js["user_tasks"]);
            dataParser.ParseRaidData (js["raids"]["personal"], false);
            dataParser.ParseScience (js["science_common"], ScienceData.ScienceType.GENERAL);
            dataParser.ParseScience (js["science_skill"], ScienceData.ScienceType.SKILL);
            dataParser.ParseScience (js["science_unit"], ScienceData.ScienceType.UNIT);
            dataParser.ParseUserItems (js["items"], true);

            dataParser.ParseClanWarZone (js["clan_war_zones"]);
            if (!js["clan_war"].IsNull ()) {
                dataParser.ParseUserClanWar (js["clan_war"]["clan_war_model"]);
            }
            #region leauges
            if (!js["tournament"].IsNull ()) {
                dataParser.ParseTournamentData (js["tournament"]);
                OnLeaguesUpdated.InvokeSafe ();
            }
            #endregion
            if (!js["tutorial"].IsNull ()) {
                dataParser.ParseUserTutors (js["tutorial"]);
            }
            dataParser.ParseStory (js["storyline"]);

            LogController.Log ("Login Done " + Time.realtimeSinceStartup, LogController.LogType.Warning);
            loadController.LoadMainScene ();
        }
        else if ((string) SimpleJSON.JSON.Parse (result)["id"] == "201") {
            RegisterSimple ();
        }
    }

    public void RegisterSimple () {
        StartSend (new ServerMessageBuilder ("register", false), RegisterCB);
    }

    /// <summary>
    /// Saves the new ID both in memory and in PlayerPrefs, then logs in with it right away. The
    /// chain ends in LoginCB.
    /// </summary>
    void RegisterCB (string result, string command) {
        if (!CheckError (result)) {
            var js = SimpleJSON.JSON.Parse (result);
            PlayerData.Instance.ID = js["user_id"].AsInt;
            PlayerPrefsController.PlayerID = js["user_id"].AsInt;
            LoginSimple (PlayerData.Instance.ID);
        }
    }

    public void GetUserProfile (int id) {
        StartSend (new ServerMessageBuilder ("user_get_profile").Add ("profile_user_id", id), GetUserProfileCB);
    }

    void GetUserProfileCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSON.Parse (m);
            dataParser.ParseOtherUser (js);
            OnUserProfileGet.InvokeSafe ();
        }
    }

    /// <summary>
    /// Asks for the island after the current one, for example island 3 when currentIsland is 2. The
    /// callback reloads the main scene so the new island is shown.
    /// </summary>
    public void NextIsland () {
        StartSend (new ServerMessageBuilder ("user_set_island").Add ("island_id", PlayerData.Instance.currentIsland + 1), NextIslandCB);
    }

    void NextIslandCB (string m, string cmd) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            SceneController.Instance.ReloadMainScene ();

        }
    }

    public void HireSearchStart (int hire_id) {
        StartSend (new ServerMessageBuilder ("unit_create_scout_search").Add ("scout_id", hire_id), HireSearchStartCB);
    }

    /// <summary>
    /// The gold value given to OnUnitHired is read only from the first unit in user_units_list. The
    /// list must not be empty, and the event is called with no null check.
    /// </summary>
    void HireSearchStartCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            var unitsList = js["user_units_list"];
            OnUnitHired.Invoke (dataParser.ParseUnits (unitsList), unitsList[0]["condition_purchase_gold"].AsInt);

        }
    }

    public void BuyHireHero (int hero_id) {
        StartSend (new ServerMessageBuilder ("unit_create_scout_select").Add ("gen_unit_id", hero_id), BuyHireCB);
    }

    void BuyHireCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParseUserUnitAdd (js["user_unit"]);
            UIController.Instance.Get.CloseWindow ();
        }
    }

    /// <summary>
    /// The unit is kept in tempUnit, because the sell reply carries no unit data and the callback
    /// has to know which unit to remove.
    /// </summary>
    public void SellHero (Unit playerUnit) {
        tempUnit = playerUnit;
        StartSend (new ServerMessageBuilder ("unit_sell").Add ("user_unit_id", playerUnit.ID), SellHeroCB);
    }

    void SellHeroCB (string m, string command) {
        if (!CheckError (m)) {
            PlayerData.Instance.unitsData.RemoveUnit (tempUnit);
            UIController.Instance.Get.CloseWindow ();
            DataParser.OnUnitsUpdated.InvokeSafe ();
        }
        // Cleared on success and on error, so a failed sale does not leave a stale unit behind.
        tempUnit = null;
    }

    /// <summary>
    /// The default classID of -1 sends a level upgrade. Any other value picks the class upgrade
    /// command, but class_id is only added when classID is above 0, so a classID of 0 sends the
    /// class command without it.
    /// </summary>
    public void UnitUpdate (int hero_id, int classID = -1) {
        ServerMessageBuilder upgradeLevelMsg = new ServerMessageBuilder (classID == -1 ? "unit_upgrade_level" : "unit_upgrade_class").Add ("user_unit_id", hero_id);
        if (classID > 0)
            upgradeLevelMsg.Add ("class_id", classID);
        StartSend (upgradeLevelMsg, UnitUpdateCB);
    }

    void UnitUpdateCB (string s, string command) {
        if (!CheckError (s)) {
            var js = SimpleJSON.JSONNode.Parse (s);
            dataParser.ParsePlayerData (js["user_model"]);
            var parsedUnit = dataParser.ParseUnitUpdate (js["user_unit"]);
            DataParser.OnUnitsUpdated.Invoke ();
            OnUnitUpdated?.Invoke (parsedUnit);
        }
    }

    public void SaveUnitPotions () {
        ServerMessageBuilder assemSoldier = new ServerMessageBuilder ("unit_position");
        string p = string.Empty;
        for (int i = 0; i < PlayerData.Instance.unitsData.playerUnits.Count; i++) {
            int pos = 0;
            int line = 0;
            int collumn = 0;
            if (PlayerData.Instance.unitsData.playerUnits[i].armyPos >= 0) {
                pos = PlayerData.Instance.unitsData.playerUnits[i].armyPos;
                line = (pos / 3) + 1;
                collumn = 3 - (pos % 3);
            }
            p += PlayerData.Instance.unitsData.playerUnits[i].ID + ":" + line + ".0:" + collumn + ".0;";
        }

        // Removes the last ";". With no units, p stays empty and the units field is sent as an
        // empty string.
        if (p.Length > 0)
            p = p.Substring (0, p.Length - 1);
        assemSoldier.Add ("units", p);
        StartSend (assemSoldier, SaveUnitPotionsOK);
    }

    void SaveUnitPotionsOK (string s, string command) {
        if (!CheckError (s)) {
            var js = SimpleJSON.JSONNode.Parse (s);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseUserUnits (js["user_units"]);
            OnPositionSaved?.Invoke ();
        }
    }

    public void StartQuest (int quest_id) {
        StartSend (new ServerMessageBuilder ("quest_start").Add ("user_quest_id", quest_id), StartQuestCB);
    }

    /// <summary>
    /// Saves the quest id for the battle and takes a snapshot of resources with CacheResources
    /// before OnBattleStart fires. OnBattleStart is invoked with no null check.
    /// </summary>
    void StartQuestCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            var js_2 = js["user_quest_model"];
            PlayerData.Instance.currentQuest = js_2["quest_id"].AsInt;
            PlayerData.Instance.CacheResources ();
            OnBattleStart.Invoke (BattleType.QUEST);
        }
    }

    /// <summary>
    /// A result of 1 counts as a win and any other value as a loss. isBattleWin is set in the same
    /// frame as StartSend, because the coroutine yields on the request before any reply can call
    /// FinishQuestCB.
    /// </summary>
    public void FinishQuest (int quest_id, int result) {
        StartSend (new ServerMessageBuilder ("quest_finish").Add ("user_quest_id", quest_id).Add ("is_win", result), FinishQuestCB);
        if (result == 1)
            isBattleWin = true;
        else
            isBattleWin = false;
    }

    /// <summary>
    /// Parses each of the three sections only when the reply contains it, then shows the quest
    /// reward for the saved outcome.
    /// </summary>
    void FinishQuestCB (string m, string command) {
        if (!CheckError (m)) {

            var js = SimpleJSON.JSONNode.Parse (m);
            if (!js["user_model"].IsNull ()) {
                dataParser.ParsePlayerData (js["user_model"]);
            }

            if (!js["quest_groups"].IsNull ()) {
                dataParser.ParseQuestGroups (js["quest_groups"]);
            }

            if (!js["quests"].IsNull ()) {
                dataParser.ParseUserQuests (js["quests"]);
            }

            BattleResultWindow.Instance.Get.ShowReward (BattleType.QUEST, isBattleWin);
        }

    }

    public void UpdateQuests () {
        StartSend (new ServerMessageBuilder ("quest_update"), QuestUpdateCB);
    }

    /// <summary>
    /// cmd is the command sent with the request. For the quest_update that UpdateQuests sends, the
    /// else branch runs and OnQuestUpdate fires.
    /// </summary>
    void QuestUpdateCB (string m, string cmd) {
        if (!CheckError (m)) {

            var js = SimpleJSON.JSONNode.Parse (m);
            if (!js["user_model"].IsNull ()) {
                dataParser.ParsePlayerData (js["user_model"]);
            }

            if (!js["quest_groups"].IsNull ()) {
                dataParser.ParseQuestGroups (js["quest_groups"]);
            }

            if (!js["quests"].IsNull ()) {
                dataParser.ParseUserQuests (js["quests"]);
            }

            if (cmd.Equals ("quest_finish")) {
                BattleResultWindow.Instance.Get.ShowReward (BattleType.QUEST, isBattleWin);
            }
            else {
                OnQuestUpdate?.Invoke ();
            }
        }
    }

   #region clan raids

    /// <summary>
    /// Tells clan raid replies from personal ones by the command text, since all clan raid commands
    /// here contain "clan" and the personal ones do not.
    /// </summary>
    bool IsClanRaidCB (string cmd) {
        return cmd.Contains ("clan");
    }
    public void GetRaidList (bool isClan) {
        StartSend (new ServerMessageBuilder (isClan ? "raid_clan_list" : "raid_personal_list"), GetRaidListCB);
    }
    /// <summary>
    /// After a personal list arrives, it asks for the clan list when the player has a clan. A clan
    /// reply never chains again, so one call makes at most two requests.
    /// </summary>
    void GetRaidListCB (string msg, string command) {
        if (!CheckError (msg)) {
            var js = SimpleJSON.JSONNode.Parse (msg);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseRaidMembers (js["members_list"], IsClanRaidCB (command));
            OnRaidUpdate?.Invoke (IsClanRaidCB (command));
            if (!IsClanRaidCB (command) && ClanController.IsUserHaveClan) {
                GetRaidList (true);
            }
        }
    }

    /// <summary>
    /// The command is chosen by isClan, and the callback reads it back through IsClanRaidCB to know
    /// which raid slot to update.
    /// </summary>
    public void RaidRegister (int difficulty, bool isClan) {
        StartSend (new ServerMessageBuilder (isClan ? "raid_clan_register" : "raid_personal_register").Add ("difficulty", difficulty), RaidRegisterCB);
    }

    void RaidRegisterCB (string msg, string command) {
        if (!CheckError (msg)) {
            var js = SimpleJSON.JSONNode.Parse (msg);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseRaidData (js["raid_model"], IsClanRaidCB (command));
            OnRaidUpdate?.Invoke (IsClanRaidCB (command));
        }
    }

    public void RaidFight (bool isClan) {
        StartSend (new ServerMessageBuilder (isClan ? "raid_clan_start" : "raid_personal_start"), RaidFightCB);
    }

    /// <summary>
    /// Parses the opponent and takes a resource snapshot, then starts a clan or personal raid
    /// battle, depending on the command.
    /// </summary>
    void RaidFightCB (string msg, string command) {
        if (!CheckError (msg)) {
            var js = SimpleJSON.JSONNode.Parse (msg);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseOtherUser (js["opponent_model"]);
            PlayerData.Instance.CacheResources ();
            OnBattleStart?.Invoke (IsClanRaidCB (command) ? BattleType.CLAN_RAID : BattleType.PERSONAL_RAID);
        }
    }

    /// <summary>
    /// Sends the remaining health as hp. The callback clears only the slot of the finished raid
    /// type and always shows the reward as a win.
    /// </summary>
    public void RaidFinish (int health, bool isClan = false) {
        StartSend (new ServerMessageBuilder (isClan ? "raid_clan_finish" : "raid_personal_finish").Add ("hp", health), RaidFinishCB);
    }

    void RaidFinishCB (string msg, string command) {
        if (!CheckError (msg)) {
            var js = SimpleJSON.JSONNode.Parse (msg);
            dataParser.ParsePlayerData (js["user_model"]);
            if (!IsClanRaidCB (command)) {
                PlayerData.Instance.raidData.personalRaid = null;
            }
            else {
                PlayerData.Instance.raidData.clanRaid = null;
            }
            BattleResultWindow.Instance.Get.ShowReward (IsClanRaidCB (command) ? BattleType.CLAN_RAID : BattleType.PERSONAL_RAID, true);
        }
    }
    #endregion

    #region leagues

    /// <summary>
    /// The caller chooses the tournament command. The callback only checks for tournament_join,
    /// which opens the statistics window.
    /// </summary>
    public void TournamentAction (string command) {
        StartSend (new ServerMessageBuilder (command), TournamentActionCB);
    }

    void TournamentActionCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            if (command.Equals ("tournament_join")) {
                UIController.Instance.Get.ActiveWindow (WindowNames.TOURNAMENT_STATISTICS);
            }
            if (js["tournament"] != null)
                dataParser.ParseTournamentData (js["tournament"]);

            OnLeaguesUpdated?.Invoke ();
        }
    }

    /// <summary>
    /// No request is sent while the army is empty, so the callback and the opponent window never
    /// happen in that case.
    /// </summary>
    public void SearchLeagueFight () {
        if (PlayerData.Instance.unitsData.IsArmyEmpty)
            return;
        StartSend (new ServerMessageBuilder ("tournament_fight_search"), SearchLeagueFightCB);
    }

    /// <summary>
    /// Takes a resource snapshot before parsing the opponent and opening the PvP window. false
    /// marks it as a league fight, and clan wars pass true.
    /// </summary>
    void SearchLeagueFightCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            var userModel = js["user_model"];
            dataParser.ParsePlayerData (userModel);
            PlayerData.Instance.CacheResources ();
            var opponentModel = js["opponent_model"];
            dataParser.ParseOtherUser (opponentModel);
            UIController.Instance.Get.OpenPVPEnemy (false);
        }
    }

    public void FinishTournament () {
        StartSend (new ServerMessageBuilder ("tournament_reward"), FinishTournamentCB);
    }

    /// <summary>
    /// Replaces the user's tournament with a new, empty TournamentData once the reward is
    /// collected. OnEndedLeagueUpdate is invoked with no null check.
    /// </summary>
    void FinishTournamentCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParseUserData (js["user_model"]);
            LeagueController.Instance.Get.userTournament = new ServerResponces.TournamentData ();
            OnEndedLeagueUpdate.Invoke ();
        }
    }
    #endregion

    #region clans

    /// <summary>
    /// One form serves both create and edit, chosen by isEdit. The country id is the current
    /// language enum cast to int.
    /// </summary>
    public void ClanManage (string name, string description, int join_type, int min_glory, int flagColor, int flagIco, bool isEdit) {
        var msg = new ServerMessageBuilder (isEdit ? "clan_edit" : "clan_create").Add ("name", name).Add ("description", description).Add ("join_type", join_type).Add ("join_min_trophies", min_glory).Add ("emblem_form", flagIco).Add ("emblem_color", flagColor).Add ("country_id", ( int ) LocalizationController.curLang);
        StartSend (msg, EditClanCB);
    }

    /// <summary>
    /// Shared by create, edit, join and member actions. After parsing, it opens the user's clan
    /// profile if the player now has a clan, and otherwise closes the current window.
    /// </summary>
    void EditClanCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParseUserData (js["user_model"]);
            dataParser.ParseUserClan (js["clan_model"]);

            if (!js["clan_war_zone"].IsNull ()) {
                dataParser.ParseClanWarZone (js["clan_war_zone"]);
            }

            if (ClanController.IsUserHaveClan) {
                UIController.Instance.Get.OpenClanProfile (ClanController.Instance.Get.userClan.ID);
            }
            else {
                UIController.Instance.Get.CloseWindow ();
            }

        }
    }

    public void ClanList () {
        StartSend (new ServerMessageBuilder ("clan_list"), ClanListCB);
    }

    void ClanListCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParseUserData (js["user_model"]);
            dataParser.ParseSearchClansList (js["clans_list"]);
            OnClansFounded?.Invoke ();
        }
    }

    public void ClanJoin (int clanID) {
        StartSend (new ServerMessageBuilder ("clan_join").Add ("clan_id", clanID), JoinClanCB);
    }

    /// <summary>
    /// CheckError runs again inside EditClanCB, so a success reply is logged twice.
    /// </summary>
    void JoinClanCB (string m, string command) {
        if (!CheckError (m)) {
            EditClanCB (m, command);
        }
    }

    public void ClanLeave () {
        StartSend (new ServerMessageBuilder ("clan_leave"), ClanLeaveCB);
    }

    void ClanLeaveCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParseUserData (js["user_model"]);
            UIController.Instance.Get.CloseWindow ();
        }
    }

    public void ClanSearch (string clan_name, int min_level, int max_level, int min_glory, int max_glory, int min_members, int max_members, int min_join_glory, int join_type, int country_id) {
        var msg = new ServerMessageBuilder ("clan_search").Add ("name", clan_name).Add ("min_level", min_level).Add ("max_level", max_level).Add ("min_glory", min_glory).Add ("max_glory", max_glory).Add ("min_members", min_members).Add ("max_members", max_members).Add ("join_type", join_type).Add ("join_min_trophies", min_join_glory).Add ("country_id", country_id);
        StartSend (msg, ClanSearchCB);
    }

    void ClanSearchCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParseUserData (js["user_model"]);
            dataParser.ParseSearchClansList (js["clans_list"]);
            OnClansFounded?.Invoke ();
        }
    }

    /// <summary>
    /// Maps the action to a command. Any value other than PROMOTE or DEMOTE falls to kick through
    /// the default branch. The reply is handled by the same EditClanCB as clan edits.
    /// </summary>
    public void ActClanMember (int member_id, ClanMemberAction action) {
        string command = string.Empty;
        switch (action) {
            case ClanMemberAction.PROMOTE:
                command = "clan_member_promote";
                break;
            case ClanMemberAction.DEMOTE:
                command = "clan_member_demote";
                break;
            case ClanMemberAction.KICK:
            default:
                command = "clan_member_kick";
                break;

        }
        StartSend (new ServerMessageBuilder (command).Add ("clan_member_id", member_id), EditClanCB);
    }

    public void GetClanMembers (int clan_id) {
        StartSend (new ServerMessageBuilder ("clan_get_members").Add ("clan_id", clan_id), GetClanMembersCB);
    }

    /// <summary>
    /// Parses clans_list as a single clan and stores it as the clan being viewed, unlike the search
    /// callbacks, which store the list.
    /// </summary>
    void GetClanMembersCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParseUserData (js["user_model"]);
            ClanController.Instance.Get.currentClan = dataParser.ParseClan (js["clans_list"]);
            OnClanProfileUpdate?.Invoke ();
        }
    }
    #endregion

    /// <summary>
    /// The command is chosen by isClanWar, and the callback maps it back to LEAGUE or CLAN_WAR for
    /// the reward screen. isWin equal to 1 counts as a win.
    /// </summary>
    public void FinishPVPFight (int opponentId, int isWin, bool isClanWar) {
        var msg = new ServerMessageBuilder (isClanWar ? "clan_war_fight_finish" : "tournament_fight_finish")
            .Add ("opponent_id", opponentId).Add ("is_win", isWin);
        isBattleWin = isWin == 1;
        StartSend (msg, FinishPVPFightCB);
    }

    void FinishPVPFightCB (string m, string cmd) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseUserItems (js["items"], true);
            // The reward is shown only when a result window instance exists at the moment the
            // reply arrives.
            if (BattleResultWindow.Instance.Get != null) {
                BattleResultWindow.Instance.Get.ShowReward (cmd.Equals ("tournament_fight_finish") ? BattleType.LEAGUE : BattleType.CLAN_WAR, isBattleWin);
            }
        }
    }

    #region clan wars
    public void UpdateClanWar () {
        StartSend (new ServerMessageBuilder ("clan_war_update"), UpdateClanWarOk);
    }

    /// <summary>
    /// Also handles clan_war_join replies. The enemy is the clan that is not the user's. For
    /// example, if the user's clan ID is 7 and clan_1 has ID 7, clan_2 becomes the enemy. If clan_1
    /// is null, that null value is taken.
    /// </summary>
    void UpdateClanWarOk (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseUserClanWar (js["clan_war"]["clan_war_model"]);
            var clans = new Clan[] { dataParser.ParseClan (js["clan_war"]["clan_1_model"]), dataParser.ParseClan (js["clan_war"]["clan_2_model"]) };
            ClanWarController.Instance.Get.EnemyClan = clans[0] != null && clans[0].ID == ClanController.Instance.Get.userClan.ID?clans [1]: clans [0];
            // Fights are replaced only when the reply has them; otherwise the earlier list stays.
            // JsonHelper reads the node's JSON text.
            if (!js ["clan_war"]["clan_war_fights"].IsNull()) {
                ClanWarController.Instance.Get.ClanWarFights = JsonHelper.FromJson<ServerResponces.ClanWarFight> (js ["clan_war"]["clan_war_fights"].ToString());
            }

            OnClanWarMapUpdate?.Invoke ();
            OnClanWarUpdate?.Invoke ();
        }
    }

    public void JoinClanWar () {
        StartSend (new ServerMessageBuilder ("clan_war_join"), UpdateClanWarOk);
    }

    public void CollectClanTax () {
        StartSend (new ServerMessageBuilder ("clan_war_tax"), CollectClanTaxOk);
    }

    /// <summary>
    /// Only the user model is refreshed. Listeners of the war map event then redraw.
    /// </summary>
    void CollectClanTaxOk (string m, string cmd) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            OnClanWarMapUpdate?.Invoke ();
        }
    }

    /// <summary>
    /// Same empty-army guard as the league search.
    /// </summary>
    public void SearchClanWarFight () {
        if (PlayerData.Instance.unitsData.IsArmyEmpty)
            return;
        StartSend (new ServerMessageBuilder ("clan_war_fight_search"), SearchClanWarFightCB);
    }

    /// <summary>
    /// This reply has no user_model step. It takes a resource snapshot, parses the opponent and
    /// opens the PvP window in clan war mode.
    /// </summary>
    void SearchClanWarFightCB (string m, string cmd) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSON.Parse (m);
            PlayerData.Instance.CacheResources ();
            dataParser.ParseOtherUser (js["opponent_model"]);
            UIController.Instance.Get.OpenPVPEnemy (true);
        }
    }

    #endregion

    #region cities
    /// <summary>
    /// stat_sum and sieged_city are kept from StartCityCapture so that FinishCityCapture can send
    /// the same stats_sum and the callback can set currentlySiegedCity.
    /// </summary>
    int stat_sum;
    int sieged_city;
    /// <summary>
    /// Returns early with an empty army. Otherwise it saves the capture inputs before sending,
    /// since the reply does not echo them.
    /// </summary>
    public void StartCityCapture (int city_id, int stat) {
        if (PlayerData.Instance.unitsData.IsArmyEmpty)
            return;
        stat_sum = stat;
        sieged_city = city_id;
        ServerMessageBuilder m = new ServerMessageBuilder ("city_capture_start")
            .Add ("city_id", city_id).Add ("stats_sum", stat);
        StartSend (m, StartCityCaptureCB);
    }

    /// <summary>
    /// Saves the server-side id of the user city record, which FinishCityCapture uses when it is
    /// given -1.
    /// </summary>
    void StartCityCaptureCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            siegedCityServerID = js["user_city_model"]["id"].AsInt;
            PlayerData.Instance.currentlySiegedCity = sieged_city;
            PlayerData.Instance.CacheResources ();
            OnBattleStart?.Invoke (BattleType.CITY_CAPTURE);
        }
    }

    int siegedCityServerID;
    /// <summary>
    /// A cityID of -1 sends the id saved by StartCityCaptureCB; any other value is sent as given.
    /// stats_sum repeats the value from the start of the capture. battle_result equal to 1 counts
    /// as a win.
    /// </summary>
    public void FinishCityCapture (int cityID, int battle_result) {
        var msg = new ServerMessageBuilder ("city_capture_finish").Add ("user_city_id", cityID == -1 ? siegedCityServerID : cityID).Add ("is_win", battle_result).Add ("stats_sum", stat_sum);
        isBattleWin = battle_result == 1;
        StartSend (msg, FinishCityCaptureCB);
    }

    /// <summary>
    /// The user model and city are parsed, and the map and taxes refreshed, only after a win; after
    /// a loss the reply only leads to the reward screen. prepareToStory is set on a win.
    /// </summary>
    void FinishCityCaptureCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            if (isBattleWin) {
                dataParser.ParsePlayerData (js["user_model"]);
                dataParser.ParseUserCity (js["user_city_model"]);
                MapData.Instance.Get.UpdateMapCities ();
                PlayerData.Instance.taxData.UpdateTaxes ();
                UIController.Instance.Get.prepareToStory = true;
            }
            if (BattleResultWindow.Instance.Get != null) {
                BattleResultWindow.Instance.Get.ShowReward (BattleType.CITY_CAPTURE, isBattleWin);
            }
        }
    }

    public void BuildInCity (int city_dynamic_id, int building_type_id) {
        ServerMessageBuilder m = new ServerMessageBuilder ("building_create")
            .Add ("user_city_id", city_dynamic_id).Add ("building_id", building_type_id);
        StartSend (m, BuildInCityCB);
    }

    /// <summary>
    /// Parses the buildings, plays the build sound and raises OnCityBuilded, in that order.
    /// </summary>
    public void BuildInCityCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseUserBuildings (js["user_buildings"]);
            SoundManager.THIS.Get.PlayEffect (SoundEffect.Type.BuildInCity);
            OnCityBuilded?.Invoke ();
        }
    }
    #endregion

    public void BuyTeamSlot () {
        StartSend (new ServerMessageBuilder ("purchase_teamlimit"), BuyTeamSlotCB);
    }

    /// <summary>
    /// Only the user model changes. OnUnitsUpdated is then invoked with no null check, so the unit
    /// views can refresh.
    /// </summary>
    void BuyTeamSlotCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            var user_model_Json = js["user_model"];
            dataParser.ParsePlayerData (user_model_Json);
            DataParser.OnUnitsUpdated.Invoke ();
        }
    }

    /// <summary>
    /// Cheat request bound to the R key in Start. It sends fixed values for level, currencies and
    /// points, and the callback applies the returned user model.
    /// </summary>
    public void SetResources () {
        var msg = new ServerMessageBuilder ("user_set_cheat").Add ("level", 50).Add ("gold", 50000).Add ("gems", 50000).Add ("magic_dust", 50000).Add ("training_points", 15).Add ("quest_points", 12);
        StartSend (msg, SetParametersCB);
    }

    void SetParametersCB (string m, string command) {
        if (!CheckError (m)) {
            var user_model_Json = SimpleJSON.JSONNode.Parse (m) ["user_model"];
            dataParser.ParsePlayerData (user_model_Json);
        }
    }

    public void BuyQuestPoints () {
        StartSend (new ServerMessageBuilder ("purchase_questpoints"), BuyQuestPointsCB);
    }

    /// <summary>
    /// Refreshes the user model, then raises OnQuestUpdate so quest views see the new points.
    /// </summary>
    void BuyQuestPointsCB (string m, string command) {
        if (!CheckError (m)) {
            var user_model_Json = SimpleJSON.JSONNode.Parse (m) ["user_model"];
            dataParser.ParsePlayerData (user_model_Json);
            OnQuestUpdate?.Invoke ();
        }
    }

    #region achievments
    public void CollectAchievReward (int user_task_id) {
        StartSend (new ServerMessageBuilder ("task_reward").Add ("user_task_id", user_task_id), CollectAchievRewardCB);
    }

    /// <summary>
    /// Parses the whole task list from the reply, not just the collected task.
    /// </summary>
    void CollectAchievRewardCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseUserAchievments (js["user_tasks"]);
        }
    }
    #endregion

    #region taxes
    public void CollectTaxes () {
        StartSend (new ServerMessageBuilder ("city_tax"), CollectTaxesOk);
    }

    /// <summary>
    /// Plays the tax sound and always raises OnTaxCollected with true on success. Error replies
    /// raise nothing.
    /// </summary>
    public void CollectTaxesOk (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            SoundManager.THIS.Get.PlayEffect (SoundEffect.Type.Taxes);
            OnTaxCollected?.Invoke (true);
        }
    }
    #endregion

    #region rush
    public void LoadRush () {
        StartSend (new ServerMessageBuilder ("rush_list"), LoadRushOK);
    }

    void LoadRushOK (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseRush (js["rush_list"]);
        }
    }

    /// <summary>
    /// REVENGE sends rush_fight_revenge with opponent_id, and RESEARCH sends rush_research. Any
    /// other value, including the default SEARCH, sends rush_search with no opponent.
    /// </summary>
    public void SearchRushOpponent (RushSearchType rushSearchType, int opponentID = 0) {
        string command = rushSearchType == RushSearchType.RESEARCH ? "rush_research" : (rushSearchType == RushSearchType.REVENGE ? "rush_fight_revenge" : "rush_search");
        var msg = new ServerMessageBuilder (command);

        if (rushSearchType == RushSearchType.REVENGE)
            msg.Add ("opponent_id", opponentID);

        StartSend (msg, SearchRushOpponentCB);
    }

    /// <summary>
    /// Fills rushReputation slots 0 to 3 with the ratings for zero, one, two and three stars, saves
    /// the gold limit, takes a resource snapshot and opens the opponent window.
    /// </summary>
    void SearchRushOpponentCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            var opponentModel = js["opponent_model"];
            dataParser.ParseOtherUser (opponentModel);
            RushController.Instance.rushReputation[0] = js["opponent_rating_no_star"].AsInt;
            RushController.Instance.rushReputation[1] = js["opponent_rating_one_star"].AsInt;
            RushController.Instance.rushReputation[2] = js["opponent_rating_two_star"].AsInt;
            RushController.Instance.rushReputation[3] = js["opponent_rating_three_star"].AsInt;
            RushController.Instance.rushGoldMax = js["opponent_gold_available"].AsInt;
            PlayerData.Instance.CacheResources();
            UIController.Instance.Get.ActiveWindow (WindowNames.RUSH_OPPONENT);
        }
    }

    /// <summary>
    /// stars_count and percents_count are derived from win alone: a win sends 3 and 100, and any
    /// other value sends 0 and 0.
    /// </summary>
    public void RushFightFinish (int opponent_id, int stars_count, int win) {
        isBattleWin = win == 1;
        var msg = new ServerMessageBuilder ("rush_fight_finish").Add ("opponent_id", opponent_id).Add ("is_win", win).Add ("stars_count", isBattleWin? 3 : 0).Add ("percents_count", isBattleWin? 100:0);
        StartSend (msg, RushFightFinishCB);
    }

    void RushFightFinishCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            BattleResultWindow.Instance.Get.ShowReward (BattleType.RUSH, isBattleWin);
        }
    }
    #endregion

    /// <summary>
    /// Sends the unit, intensity and trained parameter. The reply is handled like a unit upgrade,
    /// and it also resets the training window if one is open.
    /// </summary>
    public void TrainingUp (int hero_id, int training_id, int intensity_id) {
        ServerMessageBuilder upgradeLevelMsg = new ServerMessageBuilder ("unit_upgrade_train")
            .Add ("user_unit_id", hero_id).Add ("intensity_id", intensity_id).Add ("param_id", training_id);
        StartSend (upgradeLevelMsg, TrainingOk);
    }

    public void TrainingOk (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            var parsedUnit = dataParser.ParseUnitUpdate (js["user_unit"]);
            DataParser.OnUnitsUpdated.Invoke ();
            OnUnitUpdated?.Invoke (parsedUnit);
            if(TrainingWindow.Instance != null)
                TrainingWindow.Instance.ResetActiveElement();
        }
    }

    #region science
    /// <summary>
    /// GENERAL sends science_common_upgrade with branch_upgrade_id, and SKILL sends
    /// science_skill_upgrade with skill_branch_id. Any other type sends science_unit_upgrade with
    /// unit_upgrade_id.
    /// </summary>
    public void UpdateScience (int branchID, ScienceData.ScienceType scienceType) {
        string command = scienceType == ScienceData.ScienceType.GENERAL ? "science_common_upgrade" : (scienceType == ScienceData.ScienceType.SKILL ? "science_skill_upgrade" : "science_unit_upgrade");
        string objectType = scienceType == ScienceData.ScienceType.GENERAL ? "branch_upgrade_id" : (scienceType == ScienceData.ScienceType.SKILL ? "skill_branch_id" : "unit_upgrade_id");
        var msg = new ServerMessageBuilder (command).Add (objectType, branchID);
        StartSend (msg, UpdateScienceOK);
    }

    /// <summary>
    /// Reparses all three science trees, whichever one was upgraded.
    /// </summary>
    void UpdateScienceOK (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSON.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseScience (js["science_common"], ScienceData.ScienceType.GENERAL);
            dataParser.ParseScience (js["science_skill"], ScienceData.ScienceType.SKILL);
            dataParser.ParseScience (js["science_unit"], ScienceData.ScienceType.UNIT);
            OnScienceUpdate.InvokeSafe();
        }
    }

    public void ChoiceUnitScience (int skill_id) {
        StartSend (new ServerMessageBuilder ("science_unit_choice").Add ("user_science_unit_id", skill_id), ChoiceUnitScienceCB);
    }

    /// <summary>
    /// This reply is parsed from unit_sciences, not science_unit, and it has no user_model step.
    /// </summary>
    void ChoiceUnitScienceCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSON.Parse (m);
            dataParser.ParseScience (js["unit_sciences"], ScienceData.ScienceType.UNIT);
            OnScienceUpdate.InvokeSafe();
        }
    }
    #endregion

    #region tutorial
    int LastStepID;
    public void SetTutorialStep (int StepID) {
        LastStepID = StepID;
        ServerMessageBuilder m = new ServerMessageBuilder ("tutorial_step")
            .Add ("tutorial_step_id", StepID);
        StartSend (m, SetTutorialStepOK);
    }

    /// <summary>
    /// Logs the raw reply before the error check, so tutorial replies appear even when they are
    /// errors.
    /// </summary>
    void SetTutorialStepOK (string m, string command) {
        LogController.Log (m, LogController.LogType.Info);
        if (!CheckError (m)) {
            var js = SimpleJSON.JSONNode.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseUserTutors (js["tutorial"]);
        }
    }
    #endregion

    /// <summary>
    /// isPutOn picks equip or unequip, and both send the same three ids. The callback parses the
    /// single returned item with false as the second argument, while the full lists elsewhere pass
    /// true.
    /// </summary>
    public void SetItemToSlot (int userUnitID, int userItemID, int slotID, bool isPutOn) {
        var msg = new ServerMessageBuilder (isPutOn ? "item_puton" : "item_putoff")
            .Add ("user_item_id", userItemID).Add ("user_unit_id", userUnitID).Add ("user_unit_slot", slotID);
        StartSend (msg, SetItemToSlotCB);
    }


    void SetItemToSlotCB (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSON.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseUserItems (js["item_model"], false);
        }
    }

    #region chat
    /// <summary>
    /// Saved by both chat calls so the shared UpdateChatMessages knows which chat the messages
    /// belong to. It holds the chat type of the most recent call.
    /// </summary>
    ChatType curChatType;
    /// <summary>
    /// GLOBAL and LOCAL map to their own commands, and any other type maps to clan chat. Only LOCAL
    /// adds the locale, sent as the enum name of the current language.
    /// </summary>
    public void GetChatMessages (ChatType chatType) {
        curChatType = chatType;
        string command = chatType == ChatType.GLOBAL ? "chat_global_get" : (chatType == ChatType.LOCAL ? "chat_locale_get" : "chat_clan_get");
        var msg = new ServerMessageBuilder (command);
        if (chatType == ChatType.LOCAL)
            msg.Add ("locale", LocalizationController.curLang.ToString ());

        StartSend (msg, UpdateChatMessages);
    }

    /// <summary>
    /// Uses the same command mapping and locale rule as GetChatMessages, with the message text
    /// added last. The reply is parsed the same way.
    /// </summary>
    public void SendChatMessages (string message, ChatType chatType) {
        curChatType = chatType;
        string command = chatType == ChatType.GLOBAL ? "chat_global_send" : (chatType == ChatType.LOCAL ? "chat_locale_send" : "chat_clan_send");
        var msg = new ServerMessageBuilder (command);
        if (chatType == ChatType.LOCAL)
            msg.Add ("locale", LocalizationController.curLang.ToString ());

        msg.Add ("message", message);

        StartSend (msg, UpdateChatMessages);
    }

    void UpdateChatMessages (string m, string command) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSON.Parse (m);
            dataParser.ParseChatMessages (js["messages"], curChatType);
        }
    }
    #endregion

    /// <summary>
    /// isInvite picks invite or request commands and the id key, and isAccept picks accept or
    /// decline. That gives four commands.
    /// </summary>
    public void ClanInviteRequestAnswer (int id, bool isAccept, bool isInvite) {
        string command;
        if (isInvite) {
            command = isAccept ? "clan_invite_accept" : "clan_invite_decline";
        }
        else {
            command = isAccept ? "clan_request_accept" : "clan_request_decline";
        }
        StartSend (new ServerMessageBuilder (command).Add (isInvite ? "clan_invite_id" : "clan_request_id", id), ClanInviteRequestAnswerCB);
    }
    /// <summary>
    /// Reads the updated invite or request list, chosen by whether the command contains "invite".
    /// It passes false as the last event argument, while GetChatServiceMessagesCB passes true.
    /// </summary>
    void ClanInviteRequestAnswerCB (string m, string command) {
        if (!CheckError (m)) {
            bool isInvite = command.Contains ("invite");
            OnServiceMessageUpdate.Invoke (dataParser.ParseChatServiceMessage (SimpleJSON.JSON.Parse (m)[isInvite ? "clan_invites" : "clan_requests"]), isInvite, false);
        }
    }

    /// <summary>
    /// For an invite the id is a user, and for a request it is a clan. In both cases the player's
    /// name is sent as the message.
    /// </summary>
    public void SendInviteRequest (int id, bool isInvite) {
        var msg = new ServerMessageBuilder (isInvite ? "clan_invite_send" : "clan_request_send")
            .Add (isInvite ? "target_user_id" : "target_clan_id", id).Add ("message", PlayerData.Instance.name);
        StartSend (msg, ClanInviteRequestCB);
    }

    void ClanInviteRequestCB (string m, string cmd) {
        if (!CheckError (m)) {

        }
    }

    public void GetChatServiceMessages (bool isInvite) {
        StartSend (new ServerMessageBuilder (isInvite ? "clan_invite_get" : "clan_request_get"), GetChatServiceMessagesCB);
    }

    /// <summary>
    /// Compares the command exactly with clan_invite_get to choose the list key.
    /// OnServiceMessageUpdate is invoked with no null check.
    /// </summary>
    void GetChatServiceMessagesCB (string m, string command) {
        if (!CheckError (m)) {
            bool isInvite = command == "clan_invite_get";

            OnServiceMessageUpdate.Invoke (dataParser.ParseChatServiceMessage (SimpleJSON.JSON.Parse (m)[isInvite ? "clan_invites" : "clan_requests"]), isInvite, true);
        }
    }

    /// <summary>
    /// Two items merge with item_upgrademerge. Passing a third id other than -1 switches to
    /// item_upgraderandom and adds the third item.
    /// </summary>
    public void CraftItem (int item_1_id, int item_2_id, int item_3_id = -1) {
        var msg = new ServerMessageBuilder (item_3_id == -1 ? "item_upgrademerge" : "item_upgraderandom").Add ("user_item_1_id", item_1_id).Add ("user_item_2_id", item_2_id);
        if (item_3_id != -1) {
            msg.Add ("user_item_3_id", item_3_id);
        }
        StartSend (msg, CraftItemCB);
    }

    void CraftItemCB (string m, string cmd) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSON.Parse (m);
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseUserItems (js["items"], true);
            OnItemCrafted.InvokeSafe ();
        }
    }

    public void StoryLyneAnswer (int stepID) {
        StartSend (new ServerMessageBuilder ("storyline_progress").Add ("storyline_result_id", stepID), StoryLineEndCB);
    }

    /// <summary>
    /// OnStoryAnswerSended fires before the user model and storyline are parsed, so its listeners
    /// still see the data from before this reply.
    /// </summary>
    void StoryLineEndCB (string m, string cmd) {
        if (!CheckError (m)) {
            var js = SimpleJSON.JSON.Parse (m);
            OnStoryAnswerSended.InvokeSafe ();
            dataParser.ParsePlayerData (js["user_model"]);
            dataParser.ParseStory (js["storyline"]);
        }
    }

    #region errors
    /// <summary>
    /// Returns true for any reply that contains the exact text "status":"error", with no spaces.
    /// Other replies are logged as warnings and count as success. For an error, the id field is
    /// parsed and passed to HandleError when the reply contains both "status" and "id".
    /// </summary>
    public bool CheckError (string message) {
        if (message.Contains ("\"status\":\"error\"")) {
            LogController.Log (message, LogController.LogType.Error);
            if (message.Contains ("status") && message.Contains ("id")) {
                var js = SimpleJSON.JSON.Parse (message);
                string st = ( string ) js["status"];
                string id = ( string ) js["id"];
                string description = ( string ) js["description"];
                HandleError (id);
            }
            else if (message.Contains ("null")) {

            }

            return true;
        }
        else {
            LogController.Log (message, LogController.LogType.Warning);
            return false;
        }

    }

    /// <summary>
    /// Codes 102 and 104 start a download of static data or of the language file through the
    /// loader. The other listed codes are only logged, and codes not listed are ignored.
    /// </summary>
    public void HandleError (string code) {
        switch (code) {
            case "101":
                LogController.Log ("Need to update client", LogController.LogType.Info);
                break;
            case "102":
                LogController.Log ("Need to download static data", LogController.LogType.Info);
                loadController.UpdateStaticFile ();
                break;
            case "103":
                LogController.Log ("Wrong security key", LogController.LogType.Info);
                break;
            case "104":
                LogController.Log ("Need to download language file", LogController.LogType.Info);
                loadController.UpdateLocalizationFile ();
                break;
            case "105":
                LogController.Log ("Server temporary not avaliable", LogController.LogType.Info);
                break;
            case "1":
                LogController.Log ("Uknown server command", LogController.LogType.Info);
                break;
            case "201":
                LogController.Log ("Player ID not finded", LogController.LogType.Info);
                break;
            case "203":
                LogController.Log ("Can't find city with this id", LogController.LogType.Info);
                break;
            case "204":
                LogController.Log ("You already have city with id", LogController.LogType.Info);
                break;
            case "205":
                LogController.Log ("You have to capture previous city first", LogController.LogType.Info);
                break;
            case "206":
                LogController.Log ("Not enough some resources or can't find condition model", LogController.LogType.Info);
                break;
            case "217":
                LogController.Log ("Can't find user city with Dynamic ID", LogController.LogType.Info);
                break;
            case "218":
                LogController.Log ("Can't find reward model with id", LogController.LogType.Info);
                break;
            case "227":
                LogController.Log ("You can't collect tax more than once per some time", LogController.LogType.Info);
                break;
        }
    }
    #endregion

    /// <summary>
    /// Shows the mini loading icon and posts the form to CurServer. After a transport error it logs
    /// the error and posts again right away, with no delay and no limit on attempts. A reply with
    /// no transport error, even one with an error status, goes to the callback together with the
    /// command taken from the builder.
    /// </summary>
    IEnumerator Request (ServerMessageBuilder m, Action<string, string> callback) {
        bool success = false;
        loadIndicator.MiniLoadIco (true);
        while (!success) {
            var request = new WWW (CurServer, m.Form);
            yield return request;
            LogController.Log (string.Format ("{0}\n{1}\n{2}", m.CurCommand, m.requestText, request.text), LogController.LogType.Info);

            if (!string.IsNullOrEmpty (request.error)) {
                LogController.Log ("Responce Not Acceptable", LogController.LogType.Error);
                LogController.Log (request.error, LogController.LogType.Error);
                if (request.error.Contains ("0x800c0008")) {
                }
            } else {
                success = true;
                loadIndicator.MiniLoadIco (false);
                // The callback runs inside this coroutine, so requests started from it begin
                // before this one finishes.
                callback.Invoke (request.text, m.CurCommand);
                break;
            }
        }
        loadIndicator.MiniLoadIco (false);
    }

    /// <summary>
    /// Chooses the command in SearchRushOpponent. SEARCH is the default value of this enum and
    /// sends plain rush_search.
    /// </summary>
    public enum RushSearchType {
        SEARCH,
        RESEARCH,
        REVENGE
    }
}
