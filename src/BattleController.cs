/*
 * Runs a staged, turn-based battle between two teams of heroes placed on 3x3 grids. Start builds
 * the level, spawns both teams, then drops the camera, and the camera's tween callback makes the
 * first NextTurn call. From then on, NextTurn picks a hero from the team whose turn it is, chooses
 * a target from the front-most enemy line that has ready heroes, and attacks. When a side runs out
 * of heroes, ToNextStage moves the camera and the player's heroes to the next stage and spawns a
 * new enemy group, or StartFinishBattle ends the battle. Spawning, gravestones, focus (rage) bars,
 * reinforcements and target-picking helpers all read and write the shared myTeamData and
 * enemyTeamData.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static MainStorage;


public class BattleController : MonoBehaviour
{
    /// <summary>
    /// Four straight and four diagonal unit steps. The diagonals are sums of two unit vectors, so
    /// their length is about 1.41, not 1. Vector3.right converts implicitly to a Vector2 here.
    /// </summary>
    public static Vector2[] EightDirectional = {
    Vector2.left,
    Vector3.right,
    Vector2.up,
    Vector2.down,
    Vector2.left+Vector2.up,
    Vector2.up+Vector2.right,
    Vector2.down+Vector2.right,
    Vector2.down+Vector2.left
    };

    /// <summary>
    /// Set in Awake, so other scripts can reach the controller from their Start onward.
    /// </summary>
    public static BattleController Instance;

    [Header("Level settings")]

    public int CurrentStage;
    public int Stages;
    public Transform SceneRoot;

    LevelInfo levelInfo;
    /// <summary>
    /// The enum values 1 and 2 match the team IDs used by GetTeam, so NextTurn casts this field
    /// straight to a team ID.
    /// </summary>
    public Turn CurrentTeamTurn = Turn.My;
    int CurrentRound = 1;
    int HeroEntitiesCounter;
    BattleMatchType CurrentBattleType;
    public BattleTeamData myTeamData;
    public BattleTeamData enemyTeamData;
    public GameObject Gravestone;

    public List<int> allySpawn = new List<int>(9);
    public List<int> enemySpawn = new List<int>(9);

    SpecialAttack specialAttack = new SpecialAttack();

    public SpecialAttack SpecialAttack
    {
        get { return specialAttack; }
    }

    public enum Turn
    {
        My = 1,
        Enemy = 2
    }

    public enum Directions
    {
        EightDirectional,
        FourDirectional
    }

    private void Awake()
    {
        Instance = this;
    }

    #region Admin

    /// <summary>
    /// Team 1 maps to myTeamData and every other value maps to enemyTeamData. With isInverseTeam
    /// the ID is flipped first, so GetTeam(1, true) returns the enemy side and GetTeam(2, true)
    /// returns the player's side.
    /// </summary>
    public BattleTeamData GetTeam(int team, bool isInverseTeam = false)
    {
        if (isInverseTeam)
        {
            team = team == 1 ? 2 : 1;
        }

        return team == 1 ? myTeamData : enemyTeamData;
    }

    #endregion

    #region Life

    /// <summary>
    /// Lowers the pooled team HP and then refreshes that team's health bar. Nothing here clamps the
    /// value at zero.
    /// </summary>
    public void TeamDamage(int Team, float DamageAmount)
    {
        GetTeam(Team, false).TeamHP -= DamageAmount;
        BattleInterface.Instance.UpdateHealthBar(Team);
    }

    #endregion
    #region Rage

    /// <summary>
    /// Uses the hero whose turn is current, not the hero that was hit. Only the player's team gains
    /// the 15 focus.
    /// </summary>
    public void HeroDamage()
    {
        if (ActiveHero.TeamID == 1)
        {
            AddFocus(1, 15);
        }
    }

    /// <summary>
    /// Adds focus to a team, but only team 1 has a focus bar to animate.
    /// </summary>
    public void AddFocus(int Team, int Amount)
    {
        GetTeam(Team, false).AddFocus(Amount);

        if (Team == 1)
        {
            UpdateFocusBar();
        }

        if (GetTeam(Team, false).TeamFocus > TargetFocus)
        {
            if (Team == 2)
            {
                if (!IsInvoking("TryCastEnemyUltimate"))
                {
                }
            }
        }
    }

    /// <summary>
    /// Picks a random ready enemy hero to cast its ultimate and then empties the enemy focus pool.
    /// While an attack highlight is playing, or while no enemy hero is ready, it schedules itself
    /// again after 2 seconds. The retry stops once the enemy team has no heroes left.
    /// </summary>
    public void TryCastEnemyUltimate()
    {
        if (AttackHighlight)
        {
            Invoke("TryCastEnemyUltimate", 2);
            return;
        }

        // Works on a copy of the list, so removing heroes that are not ready leaves teamHeroes
        // itself untouched.
        List<HeroAI> UltimateReadyHeroes = new List<HeroAI>(enemyTeamData.teamHeroes);

        for (int i = 0; i < UltimateReadyHeroes.Count; i++)
        {
            if (!UltimateReadyHeroes[i].isReady)
            {
                UltimateReadyHeroes.RemoveAt(i);
                // Steps the index back after a removal so the element that slid into slot i is
                // checked too.
                i--;
            }
        }
        if (UltimateReadyHeroes.Count > 0)
        {
            UltimateReadyHeroes[Random.Range(0, UltimateReadyHeroes.Count)].UltimateAttack();
            enemyTeamData.TeamFocus = 0;
        }
        else
        {
            if (enemyTeamData.teamHeroes.Count > 0)
            {
                Invoke("TryCastEnemyUltimate", 2);
            }
        }
    }

    /// <summary>
    /// Tweens the _FillAmount of the focus image's material toward the ratio TeamFocus /
    /// TargetFocus over 1 second. For example, 45 focus with a target of 90 fills the bar to 0.5.
    /// </summary>
    public void UpdateFocusBar()
    {
        float targetVal = myTeamData.TeamFocus / TargetFocus;
        MaterialFloatTweenProperty matTween = new MaterialFloatTweenProperty(targetVal, "_FillAmount", false);
        GoTweenConfig config = new GoTweenConfig();
        config.addTweenProperty(matTween);
        config.setEaseType(GoEaseType.SineInOut);
        GoTween tween = new GoTween(FocusImg.material, 1f, config, null);
        Go.addTween(tween);
    }

    /// <summary>
    /// Coroutine that changes a material float step by step, adding fillSpeed each frame until
    /// Timer reaches duration.
    /// </summary>
    IEnumerator MaterialFloatAnimRoutine(Material mat, string propertyName, float targetVal, float duration)
    {
        float Timer = 0;
        float startVal = mat.GetFloat(propertyName);
        float difference = targetVal - startVal;
        float fillSpeed = difference / (difference / duration);

        while (Timer < duration)
        {
            Timer += Time.deltaTime;
            startVal += fillSpeed;

            mat.SetFloat(propertyName, startVal);
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion
    #region MainController

    /// <summary>
    /// The focus threshold. It sets the scale of the focus bar, and AddFocus compares team focus
    /// against it.
    /// </summary>
    public float TargetFocus;

    public Transform HeroesRoot;
    HeroAI SplashScreenHero;
    public List<HeroAI> AllHeroes;
    /// <summary>
    /// A scratch list that HighlightCertainHeroes clears and refills on each call.
    /// </summary>
    List<HeroAI> HideThose = new List<HeroAI>();

    /// <summary>
    /// Instantiates the level prefab for the given battle type under SceneRoot and returns its
    /// LevelInfo component.
    /// </summary>
    LevelInfo InstantiateLevel(int ID)
    {
        GameObject prefab = BattleStorage.Instance.GetLevelPrefab(ID);
        prefab = Instantiate(prefab, SceneRoot);

        return prefab.GetComponent<LevelInfo>();
    }

    /// <summary>
    /// Both grids must be reset before spawning, because SpawnHero checks free spots through
    /// heroesGrid.
    /// </summary>
    private void Start()
    {
        SoundManager.THIS.Get.PlayBattleMusic();
        myTeamData.heroesGrid.ResetCells();
        enemyTeamData.heroesGrid.ResetCells();

        levelInfo = InstantiateLevel(SceneController.Instance.CurBattleData.BattleTypeID);

        CurrentStage = 1;
        int loadedStages = levelInfo.Stages.Count;
        Stages = Mathf.Max(1, levelInfo.Stages.Count);
        // Stages is set to 3 and then capped by the number of stages the level defines. A level
        // with 5 stages plays 3, and a level with 2 stages plays 2.
        Stages = 3;
        
        if (Stages > loadedStages)
        {
            Stages = loadedStages;
        }

        int stageIndex = CurrentStage - 1;

        // Places the camera above the first stage, at the level's start height, before tweening it
        // down to y = 0.
        float camPosX = LevelInfo.Instance.Stages[stageIndex].Position;
        float camStartPosY = LevelInfo.Instance.CameraStartHeight;
        Vector3 camStartPos = new Vector3(camPosX, camStartPosY, 0);

        CameraPivot.transform.position = camStartPos;
        Vector3 targetPos = camStartPos;
        targetPos.y = 0; //0

        // The tween has a 0.5 s delay, and NextTurn runs only in its completion callback. The
        // synchronous spawning below therefore finishes before the first turn.
        MoveTransform(CameraPivot, targetPos, GoEaseType.SineInOut, BattleConstants.СameraDownMoveDuration, 0.5f, (x) =>
        {
            NextTurn();
        });

        //units spawn
        for (int i = 0; i < PlayerData.Instance.unitsData.playerUnits.Count; i++)
        {
            if (PlayerData.Instance.unitsData.playerUnits[i].inTeam)
            {
                Unit unit = PlayerData.Instance.unitsData.playerUnits[i];
                // A coordinate of 0 counts as unplaced, so the unit is not spawned.
                if (unit.position_x > 0 && unit.position_y > 0 )
                {
                    // Maps 1-based column x and row y in 1..3 onto grid indices 0..8. For example,
                    // x=1, y=3 gives 0; x=2, y=1 gives 5; x=3, y=1 gives 8.
                    int gridIndex = 3 * unit.position_x - unit.position_y;
                    HeroStorage hs = MainStorage.Instance.GetHeroStorageByID(unit.unitID);
                    SpawnHero(unit, 1, gridIndex, hs.GamePrefab, false, stageIndex);
                }
            }
        }
        // Enemy units for the first stage. Their positions come from the unit data, falling back
        // to random ones.
        List<Unit> enData = SceneController.Instance.CurBattleData.GetEnemyUnit(stageIndex);

        for (int i = 0; i < enData.Count; i++)
        {
            SpawnHeroAtRandomPos(enData[i], 2, MainStorage.Instance.GetHeroStorageByID(enData[i].unitID).GamePrefab, false, stageIndex);
        }


        // Sorting happens after both teams are fully spawned, so the order covers every starting
        // hero.
        myTeamData.SortHeroes();
        enemyTeamData.SortHeroes();

        UpdateFocusBar();

        myTeamData.teamCounter.Initialize(myTeamData.Count, Team1Reinforcement);
        // Both reinforcement fields are still at their default value here.
        enemyTeamData.teamCounter.Initialize(enemyTeamData.Count, Team2Reinforcement);

        CurrentBattleType = SceneController.Instance.CurBattleData.IsPVP ? BattleMatchType.PvP : BattleMatchType.PvE;
        BattleInterface.Instance.Initialize(CurrentBattleType);
    }

    public bool BattleEnded = false;
    public bool StageTransition = false;
    int BattleResult;
    /// <summary>
    /// Guarded by BattleEnded, so only the first call finishes the battle. The result is 1 (win)
    /// only when it is not a surrender and the player still has heroes; otherwise it is 0.
    /// </summary>
    public void StartFinishBattle(bool isSurender)
    {
        if (!BattleEnded)
        {
            BattleEnded = true;
            BattleResult = !isSurender && myTeamData.Count > 0 ? 1 : 0;
            FinishBattle();
        }
    }

    /// <summary>
    /// Writes the result into SceneController and returns to the main scene. The damage totals are
    /// only logged.
    /// </summary>
    public void FinishBattle()
    {
        SoundManager.THIS.Get.PlayMenuMusic();
        Debug.Log("Finish the battle, battleResult: " + BattleResult);
        Debug.Log("My team damage done: " + myTeamData.battleData.DamageDone);
        Debug.Log("Enemy team damage done: " + enemyTeamData.battleData.DamageDone);

        SceneController.Instance.battleResult.result = BattleResult;
        SceneController.Instance.ToMainScene();
    }
    #endregion
        



    #region Reinforcement 
    int Team1Reinforcement;
    int Team2Reinforcement;

    /// <summary>
    /// Spawns hero prefab heroID for a team on a free 1x1 grid spot in the front-most free line.
    /// The hero then enters the turn order at the highest TurnValue.
    /// </summary>
    public void SpawnReinforcement(int Team, int heroID)
    {
        List<int> AvailableSpots = new List<int>();

        BattleTeamData ThisTeam = GetTeam(Team);
        Line[] TeamLine = ThisTeam.TeamLine;
        List<HeroAI> TeamHeroes = ThisTeam.teamHeroes;
        BattleGrid Grid = ThisTeam.heroesGrid;

        GameObject hero = MainStorage.Instance.GetHeroStorageByID(heroID).GamePrefab;

        AvailableSpots = Grid.GetFreeSpots(1, 1);

        if (AvailableSpots.Count > 0)
        {
            int Offset = 4;
            List<int> BestSpot = new List<int>();

            for (int i = 0; i < AvailableSpots.Count; i++)
            {
                int curSpot = AvailableSpots[i];
                // Spot index % 3 gives the line. Index 0 gives offset 3, index 1 gives 2, and
                // index 2 gives 1, the same Offset formula SpawnHero uses.
                int spotOffset = 3 - curSpot % 3;

                // A better offset starts the list again, so BestSpot holds every spot on the
                // front-most free line and the random pick always lies on line Offset.
                if (spotOffset < Offset)
                {
                    Offset = spotOffset;
                    BestSpot.Clear();
                }
                if (spotOffset == Offset)
                {
                    BestSpot.Add(curSpot);
                }
            }

            // BestSpot cannot be empty here, because Offset starts at 4 and any free spot scores
            // at most 3.
            int SpotIndex = BestSpot[UnityEngine.Random.Range(0, BestSpot.Count)];
            HeroAI spawnedHero = SpawnHero(null, Team, SpotIndex, hero, true, CurrentStage - 1);

            BattleInterface.Instance.UpdateHealthBar(spawnedHero.TeamID);
            // adding the new hero to the queue: SpawnHero appended it, and it moves to its place
            TeamHeroes.Remove(spawnedHero);
            // Finds the last hero with the largest TurnValue; the >= makes a later tie win. For
            // example, with values [2,5,5] ValInd ends at 2. With an empty list the hero is
            // inserted at 0 with value 0.
            int MaxVal = 0;
            int ValInd = 0;
            for (int i = 0; i < TeamHeroes.Count; i++)
            {
                HeroAI Hero = TeamHeroes[i];
                if (Hero.TurnValue >= MaxVal)
                {
                    MaxVal = Hero.TurnValue;
                    ValInd = i;
                }
            }

            TeamHeroes.Insert(ValInd, spawnedHero);
            // The reinforcement takes that same highest TurnValue, so it does not act ahead of
            // heroes that have already had more turns.
            spawnedHero.TurnValue = MaxVal;

            // Overwrites the line values that SpawnHero set.
            spawnedHero.LineIndex = SpotIndex % 3;
            spawnedHero.LineID = Offset;
        }
    }
    #endregion
    #region Flow 

    /// <summary>
    /// The hero whose turn is current. HeroDamage also reads it.
    /// </summary>
    HeroAI ActiveHero;

    /// <summary>
    /// True while an attack highlight is playing. TryCastEnemyUltimate waits on it, and
    /// MoveTransformY lets only highlighted heroes move while it is set.
    /// </summary>
    public bool AttackHighlight;

    public Transform CameraPivot;

    /// <summary>
    /// Runs one turn for CurrentTeamTurn. It does nothing during a stage transition. If the acting
    /// team is empty, it moves to the next stage or ends the battle. Otherwise it picks a hero,
    /// handles dead, silenced and stunned states, and makes the hero attack a target.
    /// </summary>
    public void NextTurn()
    {
        if (StageTransition)
            return;
        
        int TeamID = (int)CurrentTeamTurn;
        int sign = CurrentTeamTurn == Turn.My ? 1 : -1;
        BattleTeamData teamData = GetTeam(TeamID, false);
        BattleTeamData inverseTeamData = GetTeam(TeamID == 1 ? 2 : 1, false);
        // Both turn lists are refreshed before anything reads teamHeroes.
        teamData.UpdateTurnList();
        inverseTeamData.UpdateTurnList();
        if (teamData.teamHeroes.Count <= 0)
        {
            // An empty enemy team on its own turn means the player cleared the stage, so the
            // battle advances unless this is the last stage. Any other empty team ends the battle.
            if (TeamID == 2 && CurrentStage != Stages)
            {
                ToNextStage(true);
                Debug.Log("New stage");
                SpecialAttack.ClearAttack();
            }
            else
            {
                StartFinishBattle(false);
                Debug.Log("Battle ended");
            }
            return;
        }

        HeroAI nextHero = teamData.GetRandomHero();
        // If the chosen hero's target is still mid-action, the turn is skipped and nothing
        // schedules a retry here.
        if (nextHero.CurrentTarget != null)
            if (nextHero.CurrentTarget.inAction)
                return;

        // A queued special attack takes the whole turn in place of a normal attack.
        if (SpecialAttack.IsHaveAttack)
        {
            SpecialAttack.ApplyAttack();
            return;
        }

        int minTurnValue = int.MaxValue;

        for (int i = 0; i < teamData.teamHeroes.Count; i++)
        {
            HeroAI Hero = teamData.teamHeroes[i];
            if (Hero.TurnValue < minTurnValue)
            {
                minTurnValue = Hero.TurnValue;
            }
        }
        ActiveHero = nextHero;

        // A dead hero gets its TurnValue bumped and NextTurn recurses to pick again.
        if (ActiveHero.Health <= 0)
        {
            ActiveHero.TurnValue++;
            NextTurn();
            return;
        }

        UnitPanel.Instance.NewTurn(ActiveHero);
        // Silence lasts for one of the hero's turns: it is cleared when the turn starts and the
        // card is refreshed.
        if (ActiveHero.isSilenced)
        {
            ActiveHero.isSilenced = false;
            UnitPanel.Instance.UpdateCardStat(ActiveHero);
        }
        // A stunned hero loses the turn. The turn passes to the other team now, and ClearStun's
        // callback starts that team's turn.
        if (ActiveHero.isStunned)
        {
            ActiveHero.TurnValue++;
            ActiveHero.ClearStun(() => { NextTurn(); });
            SwitchTurn();
            UnitPanel.Instance.UpdateCardStat(ActiveHero);
            return;
        }

        if (inverseTeamData.teamHeroes.Count > 0)
        {
            HeroAI target = null;
            if (!ActiveHero.inAction)
            {
                Line[] EnemyTeamLine = GetTeam(ActiveHero.TeamID, true).TeamLine;

                Line ClosestLine = null;

                // Lines are scanned in array order and the first one with a ready hero wins, so
                // earlier lines shield later ones.
                for (int i = 0; i < EnemyTeamLine.Length; i++)
                {
                    // проверяем приоритеты
                    if (EnemyTeamLine[i].DoesLineHaveReadyHeroes())
                    {
                        ClosestLine = EnemyTeamLine[i];
                        break;
                    }
                }

                if (ClosestLine != null)
                    target = ClosestLine.GetRandomReadyHero();
                else
                {
                    // If no enemy is ready (for example, all are still walking in), the same turn
                    // is retried after 1 second.
                    Invoke("NextTurn", 1f);
                    return;
                }

                // A forced target overrides the line choice and is used once, then cleared.
                if (ActiveHero.ForcedTarget != null)
                {
                    target = ActiveHero.ForcedTarget;
                    ActiveHero.ForcedTarget = null;
                }
                if (target != null)
                {
                    // An attack spends a turn by raising TurnValue. A target with no health gets
                    // no attack and no TurnValue change.
                    if (target.Health > 0)
                    {
                        ActiveHero.TurnValue++;
                        ActiveHero.Attack(target);
                    }
                }
            }
        }
        else
        {
            // Mirrors the check above: the player acting against an empty enemy team advances the
            // stage.
            if (TeamID == 1 && CurrentStage != Stages)
            {
                ToNextStage(true);
                Debug.Log("New stage");
            }
            else
            {
                StartFinishBattle(false);
                Debug.Log("Battle ended");
            }
        }
    }

    /// <summary>
    /// Shifts a position by the current stage's X, with CurrentStage counted from 1.
    /// </summary>
    public Vector3 GetOffsetedStagePos(Vector3 initPos)
    {
        Vector3 res = initPos;
        res.x += levelInfo.Stages[CurrentStage - 1].Position;
        return res;
    }

    /// <summary>
    /// Starts the move to the next stage. It blocks NextTurn, slides each of the player's heroes
    /// and the camera by the distance between stages, spawns the next enemy group after 1 s, and
    /// calls NewStage once the heroes have moved.
    /// </summary>
    public void ToNextStage(bool MoveForward)
    {
        StageTransition = true;
        if (MoveForward)
        {
            for (int i = 0; i < myTeamData.Count; i++)
            {
                HeroAI hero = myTeamData.teamHeroes[i];
                Vector3 newPos = hero.transform.localPosition;
                if (CurrentStage > 0)
                {
                    // Keeps each hero's offset from the stage center. With stages at 0 and 40, a
                    // hero at -6 moves to 40 - (0 - (-6)) = 34.
                    newPos.x = levelInfo.Stages[CurrentStage].Position - (levelInfo.Stages[CurrentStage - 1].Position - hero.transform.localPosition.x);
                    LogController.Log("move1", LogController.LogType.Error);
                }

                else
                {
                    newPos.x = levelInfo.Stages[CurrentStage].Position;
                    LogController.Log("move2", LogController.LogType.Error);
                }
                hero.MoveToPoint(newPos, BattleConstants.UnitsStageMoveDuration, Random.Range(0, 0.15f));
            }
        }
        Vector3 cameraPivotPos = Camera.main.transform.position;

        cameraPivotPos.x = 0;
        cameraPivotPos.y = 0;
        cameraPivotPos.z = 0;

        // CurrentStage is 1-based, so Stages[CurrentStage] is the next stage's entry.
        cameraPivotPos.x = levelInfo.Stages[CurrentStage].Position;
        MoveTransform(CameraPivot, cameraPivotPos, GoEaseType.SineInOut, BattleConstants.CameraStageMoveDuration, 0.5f);

        Invoke("SpawnNewEnemyGroup", 1f);
        Invoke("NewStage", BattleConstants.UnitsStageMoveDuration);
    }

    /// <summary>
    /// Runs before NewStage increments CurrentStage. The 1-based CurrentStage therefore serves as
    /// the 0-based index of the upcoming stage's enemies and spawn position.
    /// </summary>
    public void SpawnNewEnemyGroup()
    {
        bool isReinforcement = false;
        List<Unit> enData = SceneController.Instance.CurBattleData.GetEnemyUnit(CurrentStage);

        for (int i = 0; i < enData.Count; i++)
        {
            SpawnHeroAtRandomPos(enData[i], 2, MainStorage.Instance.GetHeroStorageByID(enData[i].unitID).GamePrefab, isReinforcement, CurrentStage);
        }
    }

    /// <summary>
    /// Returns a 1-based grid column and row. A null unit, or a coordinate of 0, gets a random
    /// value in 1..3, since the integer Random.Range excludes its upper bound.
    /// </summary>
    Vector2 GetUnitPos(Unit unit)
    {
        if(unit == null)
            return new Vector2(Random.Range(1,4), Random.Range(1, 4));

        return new Vector2(unit.position_x == 0 ? Random.Range(1, 4) : unit.position_x, 
            unit.position_y == 0 ? Random.Range(1, 4) : unit.position_y);

    }

    /// <summary>
    /// Ends the transition that ToNextStage started, then resumes play with a turn for whichever
    /// team CurrentTeamTurn holds.
    /// </summary>
    public void NewStage()
    {
        CurrentStage++;
        StageTransition = false;
        NextTurn();
    }

    public void TurnEnd()
    {
        SwitchTurn();
        NextTurn();
    }

    public void SwitchTurn()
    {
        CurrentTeamTurn = CurrentTeamTurn == Turn.My ? Turn.Enemy : Turn.My;
    }

    /// <summary>
    /// Removes a dead hero from its team and may bring in a reinforcement. Clones are not added to
    /// the death counter or the dead-hero list.
    /// </summary>
    public void HeroDied(HeroAI hero)
    {
        BattleTeamData ownerTeam = GetTeam(hero.TeamID);

        ownerTeam.KillHero(hero);
        CheckForReinforcement(hero.TeamID);
        if (!hero.isClone)
        {
            AddToDeathCounter(hero.TeamID);
            ownerTeam.teamDeadHeroes.Add(new KeyValuePair<int, HeroAI>(hero.GridIndex, hero));
        }
        BattleInterface.Instance.HeroDeath(hero);
    }

    /// <summary>
    /// When the team has a positive reinforcement count, spawns hero prefab ID 1 for it and moves
    /// one unit from held to on-field in the counter.
    /// </summary>
    public void CheckForReinforcement(int TeamID)
    {
        bool spawnReinforcement = false;
        int reinforcementCount = TeamID == 1 ? this.Team1Reinforcement : this.Team2Reinforcement;
        if (reinforcementCount > 0)
        {
            spawnReinforcement = true;
            reinforcementCount--;
        }

        if (spawnReinforcement)
        {
            SpawnReinforcement(TeamID, 1);

            AddToOnFieldCounter(TeamID);
        }
    }

    /// <summary>
    /// A death moves one unit from on-field to dead.
    /// </summary>
    void AddToDeathCounter(int TeamID)
    {
        TeamCounter counter = GetTeam(TeamID).teamCounter;
        counter.Dead++;
        counter.OnField--;
    }

    void AddToOnFieldCounter(int TeamID)
    {
        TeamCounter counter = GetTeam(TeamID).teamCounter;
        counter.OnField++;
        counter.InHold--;
    }



    /// <summary>
    /// Places a gravestone at the given world position, turned 180 degrees for team 2, and
    /// registers it in the team's gravestones under the grid index.
    /// </summary>
    public void InstantiateGravestone(int TeamID, int gridIndex, int Size, Vector3 pivotPos, Sorting sorting)
    {
        Vector3 yRotation = Vector3.zero;

        yRotation.y = TeamID == 1 ? 0 : 180;

        Size = Mathf.Max(1, Size);

        GameObject instance = Instantiate(Gravestone, levelInfo.Root);
        instance.transform.position = pivotPos;
        instance.transform.rotation = Quaternion.Euler(yRotation);

        instance.SetActive(true);

        SetMeshSortingOrder(instance.GetComponent<MeshRenderer>(), sorting);

        GetTeam(TeamID).gravestones.AddSafe(gridIndex, instance);
    }

    public void DestroyWithDelay(GameObject obj, float time)
    {
        StartCoroutine(DestroyWithDelayRout(obj, time));
    }

    /// <summary>
    /// Waits the given seconds of scaled time, then destroys the object.
    /// </summary>
    IEnumerator DestroyWithDelayRout(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(obj);
    }
    #endregion

        
    #region HeroSpawn and stage transition

    public HeroAI SpawnHeroAtRandomPos(Unit unitModel, int Team, GameObject hero, bool isReinforcement = false, int stage = 0, bool isClone = false)
    {
        HeroAI spawnedHero = null;
        HeroAI prefabHero = hero.GetComponent<HeroAI>();
        // Clones always use random positions. Other units try their stored position first.
        bool randomPos = isClone;
        // This retries with new random positions until SpawnHero finds a free spot; a taken fixed
        // position falls back to random ones. With no room for this hero's footprint it gives null.
        while (spawnedHero == null && GetTeam(Team).heroesGrid.HasEmpty(prefabHero.WidthX, prefabHero.WidthY))
        {
            Vector2 pos = GetUnitPos(randomPos ? null : unitModel);
            randomPos = true;
            // Same column/row-to-index mapping as in Start: 3*x - y over 1..3 gives 0..8.
            int GridIndex = (3 * (int)pos.x) - (int)pos.y;

            spawnedHero = SpawnHero(unitModel, Team, GridIndex, hero, isReinforcement, stage, isClone);
        }

        return spawnedHero;
    }

    /// <summary>
    /// Places one hero at grid index Index, or returns null if its footprint there is not free. It
    /// derives world position, facing and sort order from the index, sets up materials and IDs, and
    /// registers the hero with its team line, team list, unit panel, AllHeroes and the grid.
    /// </summary>
    public HeroAI SpawnHero(Unit unitModel, int Team, int Index, GameObject hero, bool isReinforcement = false, int stage = 0, bool isClone = false)
    {
        // Index / 3 + 1 gives the row in 1..3, and 3 - Index % 3 gives the line in 3..1. For
        // example, index 4 gives Depth 2 and Offset 2, and index 6 gives Depth 3 and Offset 3.
        int Depth = Mathf.FloorToInt((float)Index / 3 + 1);
        int Offset = 3 - (Index % 3);
        BattleTeamData teamData = GetTeam(Team);

        // Team 1 stands on the negative X side and team 2 on the positive side, turned 180 degrees
        // to face left.
        int dir = Team == 1 ? -1 : 1;

        HeroAI prefabHero = hero.GetComponent<HeroAI>();
        int targetHeroSizeX = prefabHero.WidthX;
        int targetHeroSizeY = prefabHero.WidthY;


        if (!teamData.heroesGrid.IsSpotIsFree(Index, targetHeroSizeX, targetHeroSizeY))
        {
            return null;
        }

        float rotationY = dir > 0 ? 180 : 0;

        float depth_ = (Depth - 1) * levelInfo.PerspectiveOffset + levelInfo.PerspectiveOffset;
        float targetDepth = (Depth);
        Vector3 position = Vector3.zero;
        float y_ = 0;

        // Rows higher on screen are the farther ones. For example, Depth 1 with Y_OffsetPerHero 2
        // gives y_ = 2, and the final y is 2 + 3 - 2 = 3.
        y_ = (3 - Depth) * levelInfo.Y_OffsetPerHero / 2;

        float stageOffsetZ = Offset % 2 == 0 ? 0 : levelInfo.PerspectiveOffset / 2 * Offset;
        GameObject CreatedHeroInScene = Instantiate(hero, levelInfo.Root);

        CreatedHeroInScene.transform.localRotation = Quaternion.identity;


        position.y = y_ + 3;
        position.x = LevelInfo.Instance.HorizontalSpawnPoint * dir;
        position.y = position.y - (2 * Depth);
        // The X distance from the center grows with row and line: (HorizontalSpawnPoint + Depth +
        // X_OffsetPerHero * Offset) * dir.
        position.x = position.x + ((targetDepth + (levelInfo.X_OffsetPerHero * Offset)) * dir);

        if (unitModel == null)
        {
            // Heroes spawned without a unit model are shifted by their extra footprint, 2 units
            // for each cell beyond 1 in each axis.
            position.x = position.x + (targetHeroSizeX - 1) * 2 * dir;
            position.y = position.y + (targetHeroSizeY - 1) * 2;
        }

        Vector3 stagePos = position;
        stagePos.x += levelInfo.GetNextStagePosition(stage);

        if (isReinforcement)
        {
            Vector3 entryPos = stagePos;
            // Reinforcements start 25 units further out on their own side and walk to stagePos.
            // isReady stays false during that walk, so they are not chosen as targets while moving
            // in.
            entryPos.x += 25 * dir;

            CreatedHeroInScene.transform.localPosition = entryPos;
        }

        else
            CreatedHeroInScene.transform.localPosition = stagePos;
        CreatedHeroInScene.transform.rotation = Quaternion.Euler(new Vector3(0, rotationY, 0));
        CreatedHeroInScene.SetActive(true);

        // Later rows draw in front, and higher lines sit slightly behind. For example, index 4
        // (Depth 2, Offset 2) gives 500 + 100 - 5 = 595.
        int sortingOrder = 500 + Depth * 50 + (1 - Offset) * 5;

        HeroAI spawnedHero = CreatedHeroInScene.GetComponent<HeroAI>();
        spawnedHero.isClone = isClone;
        if (unitModel == null)
        {
            HeroAI heroAI = hero.GetComponent<HeroAI>();
            // Only clones copy health from the source hero. Reinforcements keep the prefab values,
            // and unit-backed heroes take theirs from InitUnit.
            if (isClone)
            {
                spawnedHero.Health = heroAI.Health;
            }
        }
        else
        {
            spawnedHero.InitUnit(unitModel);
        }

        spawnedHero.sortingOrder = sortingOrder;

        spawnedHero.GridIndex = Index;

        // Multi-part heroes get instanced materials and the sort order on every part; single-mesh
        // heroes get them on thisMesh. The edited array is written back to the mesh in both cases.
        if (spawnedHero.splitParts.Count > 0)
        {
            for (int i = 0; i < spawnedHero.splitParts.Count; i++)
            {
                Material[] mats = spawnedHero.splitParts[i].mesh.materials;
                for (int j = 0; j < mats.Length; j++)
                {
                    mats[j] = BattleRendering.CreateMaterialInstance(mats[j]);
                }
                spawnedHero.splitParts[i].mesh.materials = mats;
                SetMeshSortingOrder(spawnedHero.splitParts[i], "Foreground", sortingOrder);
            }
        }
        else
        {
            Material[] mats = spawnedHero.thisMesh.materials;
            for (int i = 0; i < mats.Length; i++)
            {
                mats[i] = BattleRendering.CreateMaterialInstance(mats[i]);
            }
            spawnedHero.thisMesh.materials = mats;
            SetMeshSortingOrder(spawnedHero.thisMesh, "Foreground", sortingOrder);
        }

        spawnedHero.TeamID = Team;
        spawnedHero.ID = Index;
        // A hero without a unit model (a reinforcement) keeps the prefab's HeroID.
        if (unitModel != null)
        {
            spawnedHero.HeroID = unitModel.unitID;
        }
        // A random starting focus in 0..99. HeroFocusComparer can sort heroes by it.
        spawnedHero.Focus = UnityEngine.Random.Range(0, 100);
        spawnedHero.InitY = CreatedHeroInScene.transform.position.y;

        // Offset 1..3 selects TeamLine slot 0..2.
        teamData.TeamLine[Offset - 1].AddHero(spawnedHero);
        spawnedHero.LineIndex = Depth;
        spawnedHero.LineID = Offset;

        HeroEntitiesCounter++;
        // A running count of every hero spawned in this battle, clones and reinforcements
        // included.
        spawnedHero.DynamicID = HeroEntitiesCounter;

        if (isReinforcement)
        {
            Vector3 start = CreatedHeroInScene.transform.localPosition;
            Vector3 end = stagePos;

            float Distance = Mathf.Abs(Mathf.Abs(start.x) - Mathf.Abs(end.x));
            // Walking time is a tenth of the X distance, so the 25-unit entry offset takes about
            // 2.5 s.
            float TimeFactor = Distance / 10;

            spawnedHero.isReady = false;
            spawnedHero.MoveToPoint(stagePos, TimeFactor, 0);
        }
        GetTeam(Team).AddHero(spawnedHero);

        UnitPanel.Instance.CreateCard(spawnedHero);

        AllHeroes.Add(spawnedHero);
        // Marks the hero's footprint in the grid so later IsSpotIsFree and HasEmpty checks account
        // for it.
        teamData.heroesGrid.UpdateGridState(false, Index, targetHeroSizeX, targetHeroSizeY);

        // Sign is +1 for team 1 and -1 for team 2, and invSign is its opposite.
        spawnedHero.Sign = (Team == 1) ? 1 : -1;
        spawnedHero.invSign = spawnedHero.Sign * -1;
        return spawnedHero;
    }

    public void SetMeshSortingOrder(HeroAI.SkeletonObjectPart mesh, string sortingLayerName, int sortingOrder)
    {
        mesh.sortingLayerName = sortingLayerName;
        mesh.sortingOrder = sortingOrder;
    }

    public void SetMeshSortingOrder(MeshRenderer mesh, string sortingLayerName, int sortingOrder)
    {
        mesh.sortingLayerName = sortingLayerName;
        mesh.sortingOrder = sortingOrder;
    }

    /// <summary>
    /// Applies the layer and order stored in a Sorting value.
    /// </summary>
    public void SetMeshSortingOrder(MeshRenderer mesh, Sorting sorting)
    {
        SetMeshSortingOrder(mesh, sorting.layer, sorting.order);
    }
    #endregion

    #region Animation Utils
    /// <summary>
    /// Lerps a transform's local Y to TargetY over Duration. While a highlight is active, only a
    /// highlighted hero keeps moving; others wait frames without advancing Timer, so they pause and
    /// then continue.
    /// </summary>
    public IEnumerator MoveTransformY(HeroAI hero, Transform transform, float TargetY, float Duration)
    {
        float Timer = 0;
        float InitY = transform.localPosition.y;

        while (Timer < Duration)
        {
            if (AttackHighlight)
            {
                if (!hero.AttackHighlight)
                {
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    Vector3 temp = transform.localPosition;
                    float NormilizedVal = Timer / Duration;
                    temp.y = Mathf.Lerp(InitY, TargetY, NormilizedVal);
                    transform.localPosition = temp;
                    Timer += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                Vector3 temp = transform.localPosition;

                float NormilizedVal = Timer / Duration;
                temp.y = Mathf.Lerp(InitY, TargetY, NormilizedVal);
                transform.localPosition = temp;

                Timer += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Queues a Go position tween with an ease, a delay and an optional completion callback; Start
    /// uses the callback to launch the first turn. By default the target is a world position.
    /// </summary>
    public void MoveTransform(Transform Object, Vector3 Target, GoEaseType AnimType, float Duration, float Delay = 0, System.Action<AbstractGoTween> callback = null, bool localPos = false)
    {
        PositionTweenProperty positionTween = new PositionTweenProperty(Target, localPos, true);
        GoTweenConfig config = new GoTweenConfig();
        config.addTweenProperty(positionTween);
        config.setEaseType(AnimType);
        config.delay = Delay;
        // Create the GoTween
        GoTween tween = new GoTween(Object, Duration, config, callback);
        // Add it to the GoTween engine
        Go.addTween(tween);
    }

    /// <summary>
    /// Queues a Go rotation tween toward the given Euler angles, with no delay or callback.
    /// </summary>
    public void MoveTransformRotation(Transform Object, Vector3 Target, GoEaseType AnimType, float Duration)
    {
        RotationTweenProperty positionTween = new RotationTweenProperty(Target, false, true);
        GoTweenConfig config = new GoTweenConfig();
        config.addTweenProperty(positionTween);
        config.setEaseType(AnimType);
        // Create the GoTween
        GoTween tween = new GoTween(Object, Duration, config, null);
        // Add it to the GoTween engine
        Go.addTween(tween);
    }
    #endregion

    #region heroControl

    /// <summary>
    /// Ends the battle only on the last stage, when either side has no heroes. Earlier stages
    /// advance through NextTurn instead.
    /// </summary>
    public void CheckBattleEnd()
    {
        if (CurrentStage == Stages)
        {
            if (myTeamData.Count <= 0 || enemyTeamData.Count <= 0)
            {
                StartFinishBattle(false);
            }
        }
    }

    /// <summary>
    /// Collects into HideThose every hero in AllHeroes that does not match a highlighted hero by
    /// team ID and spawn index ID.
    /// </summary>
    public void HighlightCertainHeroes(List<HeroAI> Highlighted, float FadeAmount, float FadeDuration)
    {
        HideThose.Clear();
        foreach (HeroAI hero in AllHeroes)
        {
            bool isInHighligtedList = false;

            foreach (HeroAI specificHero in Highlighted)
            {
                if(hero != null)
                if (hero.TeamID == specificHero.TeamID && hero.ID == specificHero.ID)
                {
                    isInHighligtedList = true;
                    break;
                }
            }

            if (!isInHighligtedList)
            {
                HideThose.Add(hero);
            }
        }

        foreach (var item in HideThose)
        {
        }
    }

    /// <summary>
    /// Moves each given hero's main mesh to the FX sorting layer. The fade arguments are not read.
    /// </summary>
    public void MoveCertainHeroesToFX(List<HeroAI> Highlighted, float FadeAmount, float FadeDuration)
    {
        foreach (HeroAI hero in Highlighted)
        {
            hero.thisMesh.sortingLayerName = "FX";
        }
    }

    public void SplashScreenAnimEnd()
    {
        Debug.Log("Splash screen anim end");
        SplashScreenHero.FreezeState(false);
    }

    public void PauseHighlightedHero()
    {
        SplashScreenHero.FreezeState(true);
    }

    /// <summary>
    /// Remembers the hero for the freeze and unfreeze calls and spawns its ultimate splash effect
    /// far off to the side at x = -10000.
    /// </summary>
    public void CreateSplashScreen(HeroAI hero)
    {
        SplashScreenHero = hero;
        GameObject splashScreenObj = Instantiate(MainStorage.Instance.GetHeroStorageByID(hero.HeroID).ScreenUltimateFX);
        splashScreenObj.transform.position = new Vector3(-10000, 0, 0);
        splashScreenObj.SetActive(true);
    }      

    /// <summary>
    /// Returns a uniformly random hero from the team opposite TeamID, or null if that team is
    /// empty.
    /// </summary>
    public HeroAI GetRandomTarget(int TeamID)
    {
        List<HeroAI> enemies = GetTeam((TeamID == 1) ? 2 : 1).teamHeroes;

        if (enemies.Count > 0)
        {
            int index = Random.Range(0, enemies.Count);
            return enemies[index];
        }
        return null;
    }

    /// <summary>
    /// Scores heroes on the team opposite teamID by missing health fraction, then picks at random
    /// among those within 0.1 of the best score. For example, 0.5, 0.45 and 0.2 give candidates 0.5
    /// and 0.45. The hero whose ID equals id is skipped only when selfPossible is false.
    /// </summary>
    public HeroAI GetHealTarget(int id, int teamID, bool selfPossible = true)
    {
        List<HeroAI> allies = GetTeam(teamID == 1 ? 2 : 1).teamHeroes;
        
        HeroAI returnObj = null;

        float bestVal = 0;

        List<HeroAI> possibleVariants = new List<HeroAI>();

        if (allies.Count > 0)
        {
            for (int i = 0; i < allies.Count; i++)
            {
                HeroAI heroAI = allies[i];
                if(heroAI.ID == id)
                if(!selfPossible)
                {
                    continue;
                }

                float value = 1 - heroAI.Health / heroAI.RefHealth;

                if (value > bestVal)
                {
                    bestVal = value;
                }
            }

            for (int i = 0; i < allies.Count; i++)
            {
                HeroAI heroAI = allies[i];
                if (heroAI.ID == id)
                    if (!selfPossible)
                    {
                        continue;
                    }

                float value = 1 - heroAI.Health / heroAI.RefHealth;
                if (value > (bestVal - 0.1f) && value < (bestVal + 0.1f))
                {
                    possibleVariants.Add(heroAI);
                }
            }

            // Falls back to any hero in the list if no candidate was collected. Returns null only
            // when the list is empty.
            returnObj = possibleVariants.Count > 0 ? possibleVariants[Random.Range(0, possibleVariants.Count)] : allies[Random.Range(0, allies.Count)];
        }

        return returnObj;
    }

    /// <summary>
    /// Like the other overload, but unless includingSelf is set it redraws while the pick is
    /// refHero itself, compared by instance ID.
    /// </summary>
    public HeroAI GetRandomTarget(int TeamID, HeroAI refHero, bool includingSelf = false)
    {
        List<HeroAI> enemies = GetTeam((TeamID == 1) ? 2 : 1).teamHeroes;

        HeroAI returnObj = null;

        if (enemies.Count > 0)
        {
            int index = Random.Range(0, enemies.Count);
            returnObj = enemies[index];

            if(!includingSelf)
            {
                while (returnObj.GetInstanceID() == refHero.GetInstanceID())
                {
                    int nextIndex = Random.Range(0, enemies.Count);
                    returnObj = enemies[nextIndex];
                }
            }
        }
        return returnObj;
    }

    /// <summary>
    /// Returns a random ready hero from the first enemy line that has one, scanning in array order,
    /// or null if none is ready.
    /// </summary>
    public HeroAI GetClosestHero(int TeamID)
    {
        HeroAI returnObj = null;
        Line[] Enemies = GetTeam(TeamID, true).TeamLine;

        Line ClosestLine = null;

        for (int i = 0; i < Enemies.Length; i++)
        {
            // проверяем приоритеты
            if (Enemies[i].DoesLineHaveReadyHeroes())
            {
                ClosestLine = Enemies[i];
                break;
            }
        }

        if(ClosestLine != null)
        returnObj = ClosestLine.GetRandomReadyHero();

        return returnObj;
    }

    #endregion
        #region Battle stats

    /// <summary>
    /// Per-team unit counts shown in battle: dead, on the field, and held in reserve.
    /// </summary>
    [System.Serializable]
    public class TeamCounter
    {
        public int Dead;
        public int OnField;
        public int InHold;

        public void Initialize(int onField, int inHold)
        {
            OnField = onField;
            InHold = inHold;
        }
    }

    /// <summary>
    /// Damage and healing totals for one team. FinishBattle logs the damage.
    /// </summary>
    [System.Serializable]
    public class BattleDataInfo
    {
        public int DamageDone;
        public int HealingDone;
    }

    /// <summary>
    /// Adds the given amounts to the team's running totals.
    /// </summary>
    public void UpdateData(int TeamID, BattleDataInfo data)
    {
        BattleDataInfo thisTeam = GetTeam(TeamID).battleData;
        thisTeam.DamageDone += data.DamageDone;
        thisTeam.HealingDone += data.HealingDone;
    }
    #endregion

    /// <summary>
    /// The image whose material _FillAmount UpdateFocusBar animates.
    /// </summary>
    public Image FocusImg;
}

/// <summary>
/// IComparer designed to sort heroes by focus from greatest to least.
/// </summary>
public class HeroFocusComparer : IComparer<HeroAI>
{
    public int Compare(HeroAI x, HeroAI y)
    {
        // Equal focus compares as 0, so ties sort consistently.
        return y.Focus.CompareTo(x.Focus);
    }

    /// <summary>
    /// Sorts line numbers in descending order, the same direction as the hero comparison.
    /// </summary>
    public int Compare(int lineX, int lineY)
    {
        return lineY.CompareTo(lineX);
    }
}
