/*
 * Persistent controller that swaps scenes. When the server raises OnBattleStart, it records the
 * battle type and enemy in CurBattleData, closes the open window and loads the battle scene. On
 * the way back to the main scene it reports battleResult to the server, using the call that
 * matches the battle type. Loading is additive: the new scene is made active and the old one
 * unloaded, while a loading canvas shows progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour
{
    public static SceneController Instance;

    [SerializeField]
    private LoadingCanvas loadingCanvas;
    public BattleResult battleResult;

    private const string MAIN_SCENE = "main";
    private const string BATTLE_SCENE = "battle";

    public BattleData CurBattleData
    {
        get; private set;
    }

    private void Awake()
    {
        Instance = this;
        ServerController.OnBattleStart += ToBattleScene;
        // Survives scene changes, so CurBattleData and battleResult are still available when
        // BattleCB runs after the battle scene is gone.
        DontDestroyOnLoad(gameObject);
    }

    private void ToBattleScene(BattleType battleType)
    {
        CurBattleData = new BattleData
        {
            BattleType = battleType,
            EnemyUser = PlayerData.Instance.otherUser
        };
        // City capture and quest battles also set up the defense from the sieged city or the
        // current quest; the PvP types need only the enemy user.
        switch (battleType)
        {
            case BattleType.CITY_CAPTURE:
                CurBattleData.InitCityDef(PlayerData.Instance.currentlySiegedCity);
                break;
            case BattleType.QUEST:
                CurBattleData.InitCityDef(PlayerData.Instance.currentQuest);
                break;
            case BattleType.RUSH:
            case BattleType.LEAGUE:
            case BattleType.CLAN_WAR:
                CurBattleData.EnemyUser = PlayerData.Instance.otherUser;
                break;
        }
        UIController.Instance.Get.CloseWindow();
        StartCoroutine(ChangeScene(BATTLE_SCENE));
    }

    public void ToMainScene()
    {
        StartCoroutine(ChangeScene(MAIN_SCENE));
    }

    private void BattleCB()
    {
        switch(CurBattleData.BattleType)
        {
            case BattleType.CITY_CAPTURE:
                ServerController.Instance.Get.FinishCityCapture(-1, battleResult.result);
                break;
            case BattleType.RAID_PERSONAL:
            case BattleType.RAID_CLAN:
                ServerController.Instance.Get.RaidFinish(1000, CurBattleData.BattleType == BattleType.RAID_CLAN);
                break;
            case BattleType.RUSH:
                ServerController.Instance.Get.RushFightFinish(PlayerData.Instance.otherUser.userData.ID, (int)BattleType.RUSH, battleResult.result);
                break;
            case BattleType.LEAGUE:
            case BattleType.CLAN_WAR:
                ServerController.Instance.Get.FinishPVPFight(PlayerData.Instance.otherUser.userData.ID, battleResult.result, CurBattleData.BattleType == BattleType.CLAN_WAR);
                break;
            case BattleType.QUEST:
                ServerController.Instance.Get.FinishQuest(PlayerData.Instance.questInfo.GetQuest(PlayerData.Instance.currentQuest).id, battleResult.result);
                break;
        }
    }

    public void ReloadMainScene()
    {
        StartCoroutine(ChangeScene(MAIN_SCENE, true));
    }

    private IEnumerator ChangeScene(string destScene, bool isReload = false)
    {
        loadingCanvas.StartLoad();
        Scene curScene = SceneManager.GetActiveScene();

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(destScene, LoadSceneMode.Additive);

        while (!asyncLoad.isDone)
        {
            loadingCanvas.LoadProgress = asyncLoad.progress;
            yield return null;
        }
        // Assumes exactly two loaded scenes, the old one at index 0 and the new one at index 1;
        // the new one is made active before the old one is unloaded.
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));

        SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(0));

        loadingCanvas.StopLoad();
        // Reloads skip the report, so only an ordinary return to the main scene sends a battle
        // result.
        if (!isReload && destScene.Equals(MAIN_SCENE))
            BattleCB();
    }

    private void Update()
    {
        // Pressing H reloads the main scene at any time, without reporting a battle.
        if(Input.GetKeyDown(KeyCode.H))
        {
            ReloadMainScene();
        }
    }
}
