using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void SetPlayTime(float Time)
    {
        // AnimEnd is looked up by name, so renaming that method silently stops the splash from
        // ending.
        Invoke("AnimEnd", Time);
    }

    /// <summary>
    /// Когда анимация закончилась, удаляем себя.
    /// </summary>
    public void AnimEnd()
    {
        BattleController.Instance.SplashScreenAnimEnd();
        // The half-second delay gives the battle controller time to react before the splash object
        // disappears.
        Invoke("SelfDestroy", 0.5f);
    }

    /// <summary>
    /// А так же даем команду ставить на паузу таймер 
    /// который активизирует ту часть интерфейса сражения которая выделена.
    /// Это мы делаем чтобы если игрок нажал на паузу то выделение пропало.
    /// </summary>
    public void Pause()
    {
        BattleController.Instance.PauseHighlightedHero();
    }

    void SelfDestroy()
    {
        Destroy(gameObject);
    }

}
