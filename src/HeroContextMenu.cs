/*
 * Pop-up menu shown beside a hero slot. SetPanel moves it onto the target, toggles it open or shut
 * with a DOTween scale tween, and picks whether the level-up or class-up button shows for the
 * unit. Its buttons sell or level up the hero, or open the profile, inventory or class-up window
 * for it. While open, any click that does not select a tagged menu object hides it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class HeroContextMenu : MonoBehaviour {
    public float tweenSpeed;

    [SerializeField] private GameObject[] levelUpButtons;

    /// <summary>
    /// True after a tween that opens the menu; HideMenu clears it without tweening.
    /// </summary>
    private bool isOpened = false;
    private Unit curUnit;
    private Sequence seq;

    public void SetPanel(RectTransform target,Unit newUnit) {
        if(newUnit == null) {
            curUnit = null;
            HideMenu();
            return;
        }

        // A different unit first closes the menu so the toggle below opens it; pressing the same
        // unit again toggles it shut, since isOpened is still true.
        if(curUnit != newUnit) {
            HideMenu();
        }

        StartAnim(target);
        SetUnit(newUnit);
    }

    private void StartAnim(RectTransform target) {
        ResetPosition(target);

        // Opening scales to 1 and closing to 0, both axes together over tweenSpeed seconds.
        float endvalue = isOpened ? 0 : 1;

        isOpened = !isOpened;

        seq = DOTween.Sequence();

        seq
            .Append(transform.DOScaleX(endvalue, tweenSpeed))
            .Join(transform.DOScaleY(endvalue, tweenSpeed));
    }

    private void ResetPosition(RectTransform target) {
        if (target != null) transform.position = new Vector3(target.position.x, target.position.y);
    }

    public void HideMenu() {
        // A running scale tween is stopped first. Only X and Y collapse; Z stays at 1.
        seq.Kill();
        transform.localScale = new Vector3(0,0,1);
        isOpened = false;
    }

    private void SetUnit(Unit unit) {
        curUnit = unit;
        var nextClass = StaticData.Instance.Get.GetUnit(curUnit.unitID).CurUnitClasses(curUnit.level);

        // True only when next classes exist and the hero's class is neither of them, which shows
        // the second button in place of the first.
        bool isSameClass = nextClass != null && (nextClass[0].id != curUnit.heroClass &&
                nextClass[1].id != curUnit.heroClass);

        levelUpButtons[0].SetActiveSafe(!isSameClass);
        levelUpButtons[1].SetActiveSafe(isSameClass);
    }
    public void SellHero() {
        ServerController.Instance.Get.SellHero(curUnit);
        HideMenu();
    }

    public void OpenProfile() {
        HideMenu();
        UIController.Instance.Get.OpenUnitProfile(curUnit);
    }

    public void OpenInventory() {
        HideMenu();
        UIController.Instance.Get.OpenUnitItems(curUnit);
    }

    public void LevelUP() {
        ServerController.Instance.Get.UnitUpdate(curUnit.ID);
    }

    public void ClassUP() {
        HideMenu();
        UIController.Instance.Get.OpenUnitClassUp(curUnit);
    }

    private void Update() {
        if (!isOpened) return;
        // A click over UI whose selected object carries the HeroContextMenu tag keeps the menu
        // open; every other click closes it.
        if (Input.GetMouseButtonDown(0)) {
            if (EventSystem.current.IsPointerOverGameObject()) {
                if (EventSystem.current.currentSelectedGameObject != null &&
                    EventSystem.current.currentSelectedGameObject.CompareTag("HeroContextMenu")) {

                    return;
                }
            }

            HideMenu();
        }
    }
}
