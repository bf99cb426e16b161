/*
 * Switches between full-screen game windows and the capital map. ActiveWindow hides the last
 * window, shows the one whose position in gameWindows equals the WindowNames value, swaps the
 * in-game UI for the background and tells ArrowController a window is open. CloseWindow undoes
 * this unless a pending level-up or story step takes over. The Open methods route to specific
 * windows with the data to show. The class also raises a user model update on wake, reports
 * whether the pointer is over UI and draws an FPS counter each frame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class UIController : MonoBehaviour
{
    public static   Singleton<UIController>     Instance = new Singleton<UIController>();
    public          WindowTop                   windowTop;
    public          bool                        prepareToLevelUP;
    public          bool                        prepareToStory;
    /// <summary>
    /// Order matters: each entry's index must equal its WindowNames value, because windows are
    /// picked by casting the enum to int.
    /// </summary>
    [SerializeField] private GameWindow[] gameWindows;
    [SerializeField] private bool showFPS;
    [SerializeField] private TextMeshProUGUI FPSCounter;
    [SerializeField] private GameObject     ingameUI;
    [SerializeField] private GameObject     BG;
    [SerializeField] private HeroProfile heroProfile;
    [SerializeField] private HeroItemWindow unitInventory;
    [SerializeField] private UserProfileWindow userProfileWindow;
    [SerializeField] private HeroClassWindow heroClassWindow;
    [SerializeField] private ClanProfileWindow clanProfileWindow;
    [SerializeField] private PVPEnemyWindow pvpEnemyWindow;
    [SerializeField] private GameObject capitalMap;
    [SerializeField] private GameObject nextIslandButon;
    
    /// <summary>
    /// Index of the last opened window. It starts at 0, so the first ActiveWindow call hides entry
    /// 0.
    /// </summary>
    private int lastWindow;
    public  WindowNames LastActiveWindow { get { return (WindowNames)lastWindow; } }

    void Awake()
    {
        // Raises the user model update once on wake, so subscribers already attached, such as
        // TopBarController, refresh from current data.
        DataParser.OnUserModelUpdated.Invoke();
    }
    
    /// <summary>
    /// Reports whether the mouse position lies over any element the event system's raycasters hit;
    /// no button state is read.
    /// </summary>
    public bool IsPressed()
    {
        //Set up the new Pointer Event
        PointerEventData m_PointerEventData = new PointerEventData(EventSystem.current);
        //Set the Pointer Event Position to that of the mouse position
        m_PointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(m_PointerEventData, results);
        return results.Count > 0;
    }
    
    /// <summary>
    /// Same raycast as IsPressed, but returns the hits, or null rather than an empty list when
    /// nothing is under the pointer.
    /// </summary>
    public static List<RaycastResult> RaycastedUI()
    {
        PointerEventData m_PointerEventData = new PointerEventData(EventSystem.current) { position = new Vector2(Input.mousePosition.x, Input.mousePosition.y) };
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(m_PointerEventData, results);
        return results.Count > 0 ? results : null;
    }

    public void ActiveWindow(WindowNames window)
    {
        int winIndex = (int)window;
        // The previous window is hidden first, so reopening the same window hides it and then
        // shows it again.
        gameWindows[lastWindow].SetActive(false);
        gameWindows[winIndex].SetActive(true);
        
        windowTop.OpenWindow(gameWindows[winIndex]);
        lastWindow = winIndex;
        // Background on means in-game UI off; see ChangeBGActive.
        ChangeBGActive(true);

        capitalMap.SetActiveSafe(false);
        ArrowController.isOpenedWindow = true;
    }

    /// <summary>
    /// A pending level-up turns the close into opening LEVEL_UP, and a pending story starts the
    /// storyline instead. Level-up is checked before story. Each flag is cleared so it acts once,
    /// and the current window stays open in both cases.
    /// </summary>
    public void CloseWindow()
    {
        if (Instance.Get.prepareToLevelUP)
        {
            Instance.Get.prepareToLevelUP = false;
            Instance.Get.ActiveWindow(WindowNames.LEVEL_UP);
            return;
        }
        
        if (Instance.Get.prepareToStory)
        {
            Instance.Get.prepareToStory = false;
            StoryLineController.StartStoryline();
            return;
        }
        // Only the last opened window needs hiding, since earlier ones were hidden when it opened.
        gameWindows[lastWindow].SetActive(false);
        windowTop.CloseWindow();
        
        ChangeBGActive(false);
        capitalMap.SetActiveSafe(true);
        ArrowController.isOpenedWindow = false;
    }

    private void ChangeBGActive(bool isBGActive)
    {
        ingameUI.SetActive(!isBGActive);
        BG.SetActive(isBGActive);
    }
    
    void Update()
    {
        ShowFPS();
    }

    /// <summary>
    /// Tournament id 0 means the user is in no tournament. Phase 3 shows the reward window once and
    /// then sets the id to 0, so the next open shows all leagues.
    /// </summary>
    public void TournamentOpen()
    {
        if (LeagueController.Instance.Get.userTournament.id == 0)
        {
            Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_ALL_LEAGUES);
        }
        else
        {
            if (LeagueController.Instance.Get.userTournament.phase == 3)
            {
                Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_REWARD);
                LeagueController.Instance.Get.userTournament.id = 0;
            }
            else
            {
                Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_STATISTICS);
            }
        }
    }

    public void OpenUserProfile()
    {
        OpenProfile(PlayerData.Instance);
    }

    public void OpenProfile(User profile)
    {
        ActiveWindow(WindowNames.USER_PROFILE);
        userProfileWindow.OpenProfile(profile);
    }
    
    public void OpenProfile(int userID)
    {
        ActiveWindow(WindowNames.USER_PROFILE);
        userProfileWindow.OpenProfile(userID);
    }

    public void OpenUnitProfile(Unit curUnit)
    {
        ActiveWindow(WindowNames.HERO_PROFILE);
        heroProfile.UpdateWindow(curUnit);
    }

    /// <summary>
    /// Unlike the profile methods, this and OpenUnitItems fill the window before activating it.
    /// </summary>
    public void OpenUnitClassUp(Unit curUnit)
    {
        heroClassWindow.OpenWithHero(curUnit);
        ActiveWindow(WindowNames.UNIT_CLASS);
    }

    public void OpenUnitItems(Unit unit)
    {
        unitInventory.SetActiveHero(unit);
        ActiveWindow(WindowNames.UNIT_ITEMS);
    }

    public void OpenClanProfile(int clanID)
    {
        ActiveWindow(WindowNames.CLAN_PROFILE);
        clanProfileWindow.OpenClan(clanID);
    }

    public void OpenPVPEnemy(bool isClan)
    {
        ActiveWindow(WindowNames.PVP_ENEMY);
        pvpEnemyWindow.OpenWindow(isClan);
    }

    public void NextIslandButtonState(bool isActive)
    {
        nextIslandButon.SetActive(isActive);
    }
    
    public void ChangeFPSState()
    {
        showFPS = !showFPS;
    }

    private void ShowFPS()
    {
        FPSCounter.gameObject.SetActiveSafe(showFPS);
        if(!showFPS) return;
        // Truncated frames per second: a smoothDeltaTime of 0.016 s gives 62.
        FPSCounter.text = ((int) (1f / Time.smoothDeltaTime)).ToString();
    }
}
