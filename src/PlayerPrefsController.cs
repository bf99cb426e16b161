/*
 * Static accessors over Unity PlayerPrefs. Each property is bound to one key and returns a default
 * while that key has never been stored, so every setting carries over between game runs.
 */
using UnityEngine;

public class PlayerPrefsController
{
	public static int PlayerID
    {
        get
        {
            // Returns 0 until an ID has been saved.
            return PlayerPrefs.GetInt("user_id", 0);
        }
        set
        {
            PlayerPrefs.SetInt("user_id", value);
        }
    }

    public static bool CheckKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static string StaticDataVersion
    {
        get
        {
            // Returns "0" until a version has been stored; LocalizationVersion below works the
            // same way.
            return PlayerPrefs.GetString("static_version", "0");
        }
        set
        {
            PlayerPrefs.SetString("static_version", value);
        }
    }

    public static string LocalizationVersion
    {
        get
        {
            return PlayerPrefs.GetString("localization_version", "0");
        }
        set
        {
            PlayerPrefs.SetString("localization_version", value);
        }
    }

    public static Languages Language
    {
        get
        {
            // Until the player picks a language, the system language from LocalizationController
            // is returned; reading does not write it back.
            return (Languages)PlayerPrefs.GetInt("cur_lang", (int)LocalizationController.GetSystemGameLang());
        }
        set
        {
            PlayerPrefs.SetInt("cur_lang", (int)value);
        }
    }

    public static float SoundVol
    {
        get
        {
            return PlayerPrefs.GetFloat("SoundVol", 0.5f);
        }
        set
        {
            PlayerPrefs.SetFloat("SoundVol", value);
        }
    }
    public static float MusicVol
    {
        get
        {
            return PlayerPrefs.GetFloat("MusicVol", 0.5f);
        }
        set
        {
            PlayerPrefs.SetFloat("MusicVol", value);
        }
    }
    public static bool NotifActive
    {
        get
        {
            // Stored as 1 or 0; any nonzero value reads as true, and notifications read as off
            // until set.
            return PlayerPrefs.GetInt("NotifActive", 0) != 0;
        }
        set
        {
            PlayerPrefs.SetInt("NotifActive", value ? 1 : 0);
        }
    }
}
