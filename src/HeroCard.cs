/*
 * Drives one hero's battle card. It mirrors the referenced HeroAI's health, anger and stun or
 * silence state, hosts the skill and ultimate skeleton previews, and forwards the special and
 * ultimate buttons to BattleController.Instance.SpecialAttack. Initialize must run first, since it
 * stores the reference hero and the starting health that later HP ratios divide by. Removal runs
 * as a timed chain: RemoveSelf shows the dead state, Invoke calls Slide half a second later, and
 * Slide invokes Shrink after another half second. Clearing isActive turns UpdateUI and the mode
 * switches into no-ops.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using Extensions;
using System.Collections.Generic;

public class HeroCard : MonoBehaviour
{
    [SerializeField]
    private bool SmallContainer;
    [SerializeField]
    private RectTransform CardHolder;
    [SerializeField]
    private Image HeroIcon, HP_Bar, POWER_Bar, heroHighlight;
    [SerializeField]
    private ParticleSystem heroHighlightpaert;
    public Image SpellIconMask;
    [SerializeField]
    private HeroAI referenceHero;
    [SerializeField]
    private bool isActive = true;

    private float maxHp;
    [SerializeField]
    private Color FullHP, LowHP;
    [SerializeField]
    private GameObject DisabledIcon, SilencedIcon;
    [SerializeField]
    private Image isDeadImage;

    public SkeletonGraphic StrongAttackHero;
    public SkeletonGraphic UltimateAttackHero;
    public List<Image> StunSilenceDependentGraphics;
    public GameObject SpecialMoveButton;
    public GameObject UltimateMoveButton;

    public Transform SkillAttackSkeletonRoot;
    public Transform UltimateAttackSkeletonRoot;

    [SerializeField] private Image SkillIcon;

    public void Initialize(HeroAI hero)
    {
        // Health at this moment becomes the 100% mark for the HP bar.
        maxHp = hero.Health;
        referenceHero = hero;

        GameObject skillSkeleton = Instantiate(MainStorage.Instance.GetHeroStorageByID(hero.HeroID).skillAttackSkeletonPrefabs, SkillAttackSkeletonRoot);
        GameObject ultimateSkeleton = Instantiate(MainStorage.Instance.GetHeroStorageByID(hero.HeroID).ultAttackSkeletonPrefabs, UltimateAttackSkeletonRoot);

        skillSkeleton.transform.SetParent(SkillAttackSkeletonRoot);
        skillSkeleton.transform.localPosition = Vector3.zero;
        skillSkeleton.transform.localScale = Vector3.one;

        ultimateSkeleton.transform.SetParent(UltimateAttackSkeletonRoot);
        ultimateSkeleton.transform.localPosition = Vector3.zero;

        if (MainStorage.Instance != null)
        {
            var HeroStorage = MainStorage.Instance.GetHeroStorageByID(hero.HeroID);
            if (SmallContainer)
            {
                HeroIcon.sprite = HeroStorage.GetIco(MainStorage.HeroIcoType.BATTLE_SMALL);
            }
            else
            {
                HeroIcon.sprite = HeroStorage.GetIco(MainStorage.HeroIcoType.BATTLE);
                SkillIcon.sprite = HeroStorage.GetSkillIco(true);

                heroHighlight.color = HeroStorage.heroColor;
                heroHighlightpaert.startColor = HeroStorage.heroColor;
            }
        }

        UpdateUI();
    }

    public void UpdateUI()
    {
        if (!isActive)
        {
            return;
        }

        float currentHP = referenceHero.Health / maxHp;
        float currentPower = (float)referenceHero.CurrentAnger / (float)referenceHero.TargetAnger;

        HP_Bar.fillAmount = currentHP;
        // The 0.1 offset makes the bar fully LowHP at or below 10% health. At 60% the colour is
        // halfway between the two, and even full health only reaches 90% of the way to FullHP.
        HP_Bar.color = Color.Lerp(LowHP, FullHP, currentHP - 0.1f);

        POWER_Bar.fillAmount = currentPower;

        // Only team 1 has its special button driven here, and it stays hidden while the unit panel
        // is in Ultimate mode.
        if (referenceHero.TeamID == 1)
        {
            SpecialMoveButton.SetActive(referenceHero.CanCastSpecial && UnitPanel.Instance.CurrentPanelMode != PanelMode.Ultimate);
        }

        UpdateStateGraphics();
    }

    void UpdateStateGraphics()
    {
        if (!referenceHero.isDead)
        {
            DisabledIcon.SetActive(referenceHero.isStunned);
            // Stun takes display priority: the silence icon shows only for a silenced hero that is
            // not stunned.
            SilencedIcon.SetActive(!referenceHero.isStunned && referenceHero.isSilenced);

            Material StunMaterial = referenceHero.isStunned ? BattleRendering.Instance.grayscaleMaterial : null;
        }
        else
        {
            DisabledIcon.SetActive(false);
            SilencedIcon.SetActive(false);

            Material StunMaterial = BattleRendering.Instance.grayscaleMaterial;
        }
    }

    public void DeadState()
    {
        isDeadImage.gameObject.SetActive(true);
        UpdateStateGraphics();
    }

    public void ResetTurnAnim()
    {
        RectTransform refRect = GetComponent<RectTransform>();
        Vector3 currentScale = refRect.localScale;
        GoTweenChain chain = new GoTweenChain();
        var tween1 = new GoTweenConfig()
            .scale(new Vector3(1, 1, 1));
        chain.append(Go.to(refRect.transform, 0.1f, tween1));
        chain.autoRemoveOnComplete = true;
        chain.play();
    }

    /// <summary>
    /// Grows the card to 105% over 0.2 s; ResetTurnAnim returns it to 100% over 0.1 s.
    /// </summary>
    public void NewTurnAnim()
    {
        RectTransform refRect = GetComponent<RectTransform>();
        Vector3 currentScale = refRect.localScale;
        GoTweenChain chain = new GoTweenChain();
        var tween1 = new GoTweenConfig()
            .scale(new Vector3(1.05f, 1.05f, 1));
        chain.append(Go.to(refRect.transform, 0.2f, tween1));
        chain.autoRemoveOnComplete = true;
        chain.play();
    }

    public void RemoveSelf()
    {
        // Only player cards lose their buttons and stop updating. Enemy cards keep isActive and
        // still refresh through UpdateUI.
        if (referenceHero.TeamID == 1)
        {
            SpecialMoveButton.SetActive(false);
            UltimateMoveButton.SetActive(false);

            isActive = false;
        }

        DeadState();
        // Slide and Shrink are called by name through Invoke, so renaming either method breaks the
        // removal chain without any compile error.
        Invoke("Slide", 0.5f);
    }

    public void Slide()
    {
        // Player cards move +60 on x and enemy cards −60, both 200 down, relative to the current
        // anchored position over 0.75 s.
        float endPos = (referenceHero.TeamID == 1) ? 60 : -60;
        var slideTween = new AnchoredPositionTweenProperty(new Vector2(endPos, -200), isRelative: true);
        GoTweenConfig config = new GoTweenConfig();
        config.addTweenProperty(slideTween);
        config.setEaseType(GoEaseType.SineInOut);
        GoTween tween = new GoTween(CardHolder, 0.75f, config);
        Go.addTween(tween);
        Invoke("Shrink", 0.5f);
    }

    public void Shrink()
    {
        // A relative change of minus the current width takes the card's width to zero over one
        // second.
        SizeDeltaTweenProperty iconSize = new SizeDeltaTweenProperty(new Vector2(GetComponent<RectTransform>().sizeDelta.x * -1, 0), isRelative: true);
        GoTweenConfig config = new GoTweenConfig();
        config.addTweenProperty(iconSize);
        config.setEaseType(GoEaseType.SineInOut);
        GoTween tween = new GoTween(GetComponent<RectTransform>(), 1, config);
        Go.addTween(tween);
    }

    public void SpecialMove()
    {
        // The guards run in order: battle over, then another special attack highlighted or a stage
        // transition, then a silenced or stunned hero. Any one of them leaves the button visible
        // and does nothing.
        if (BattleController.Instance.BattleEnded)
        {
            Debug.Log("Battle ended");
            return;
        }

        if (BattleController.Instance.AttackHighlight || BattleController.Instance.StageTransition)
        {
            Debug.Log("Another heroAI special attack in progress");
            return;
        }

        if (referenceHero.isSilenced || referenceHero.isStunned)
        {
            Debug.Log("Reference hero is stunned or silenced");
            return;
        }

        Debug.Log("Special move");

        SpecialMoveButton.SetActive(false);
        BattleController.Instance.SpecialAttack.SetAttack(referenceHero, false);
    }

    public void UltimateMove()
    {
        if (BattleController.Instance.BattleEnded)
        {
            Debug.Log("Battle ended");
            return;
        }

        if (BattleController.Instance.AttackHighlight || BattleController.Instance.StageTransition)
        {
            Debug.Log("Another heroAI special attack in progress");
            return;
        }

        // Unlike SpecialMove, this also refuses a hero whose Health is at or below zero.
        if (referenceHero.Health <= 0)
        {
            Debug.Log("Reference hero is dead");
            return;
        }

        if (referenceHero.isSilenced || referenceHero.isStunned)
        {
            Debug.Log("Reference hero is stunned or silenced");
            return;
        }

        Debug.Log("Ultimate move");

        SpecialMoveButton.SetActive(false);
        // The panel is notified before SetAttack, which receives true here and false from
        // SpecialMove.
        UnitPanel.Instance.UltimateCasted();
        BattleController.Instance.SpecialAttack.SetAttack(referenceHero, true);
    }

    public void ToUltimateMode()
    {
        // A disabled hero keeps whatever buttons it had instead of switching to the ultimate
        // button.
        if (isActive && !referenceHero.IsDisabled)
        {
            SpecialMoveButton.SetActive(false);
            UltimateMoveButton.SetActive(true);
        }
    }

    public void ToBasicMode()
    {
        if (isActive)
        {
            ExtensionMethods.SetActiveSafe(SpecialMoveButton, referenceHero.CanCastSpecial);
            UltimateMoveButton.SetActive(false);
        }
    }
}
