using UnityEngine;

/// <summary>
/// Plays the menu and battle music on one source and the effects on another, at the volumes kept
/// in the player's settings.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static Singleton<SoundManager> THIS = new Singleton<SoundManager>();

    [SerializeField] private AudioSource music;
    [SerializeField] private AudioSource effects;
    [SerializeField] private AudioClip menuMusic;
    [SerializeField] private AudioClip battleMusic;
    [SerializeField] private SoundEffect[] soundEffects;

    private void Start()
    {
        PlayMenuMusic();
    }

    public void PlayEffect(SoundEffect.Type type)
    {
        for (int i = 0; i < soundEffects.Length; i++)
        {
            if (soundEffects[i].type == type)
            {
                effects.PlayOneShot(soundEffects[i].clip, soundEffects[i].volume * PlayerPrefsController.SoundVol);
                return;
            }
        }
    }

    public void PlayMenuMusic()
    {
        PlayMusic(menuMusic);
    }

    public void PlayBattleMusic()
    {
        PlayMusic(battleMusic);
    }

    private void PlayMusic(AudioClip clip)
    {
        music.clip = clip;
        music.volume = PlayerPrefsController.MusicVol;
        music.Play();
    }
}
