/*
 * Holds the phrase table for the current language and keeps a copy of the downloaded file under
 * persistentDataPath. StartChangeLang downloads the file for a new language, and StartParseLang
 * reads the saved copy. Both end in ParseLangFile, which records the locale version, fills the
 * table and notifies registered observers so they redraw their text. GetText looks up phrases, and
 * static helpers build keys or display names for join types, languages, items and stat bonuses.
 */
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using System;

public class LocalizationController : MonoBehaviour, IObservable {
    public static LocalizationController Instance;
    public bool isLangParsed = false;
    public static Languages curLang;

    public Dictionary<string, string> localization = new Dictionary<string, string>();

    private const string LOCALIZATION_NAME = "localization.json";
    // path on server of localization files
    private const string LOCALIZATION_SERVER = @"/bin/locale/<x>.json";


    private string LocaliztionDiscPath {
        get {
            return MutableString.Start
                .Add(Application.persistentDataPath)
                .Add("/")
                .Add(LOCALIZATION_NAME)
                .ToString();
        }
    }

    public static string LocalizationServerPath {
        get {
            // The path is built from curLang on each read, so RU gives server +
            // /bin/locale/RU.json?<timestamp>.
            return MutableString.Start
                .Add(ServerController.Instance.Get.CurServer)
                .Add(LOCALIZATION_SERVER.Replace("<x>", curLang.ToString()))
                .Add("?")
                .Add(TimeController.Timestamp)
                .ToString();
        }
    }

    private void Awake() {
        Instance = this;
        curLang = PlayerPrefsController.Language;
        // The stored version goes with the saved file, so with no file on disk it is set to "0".
        if(!File.Exists(LocaliztionDiscPath)) {
            PlayerPrefsController.LocalizationVersion = "0";
        }
    }

    public static Languages GetSystemGameLang() {
        // Every system language other than Russian falls back to EN.
        return Application.systemLanguage == SystemLanguage.Russian ? Languages.RU : Languages.EN;
    }

    public void StartChangeLang(Languages targetLang) {
        // curLang must be set before LocalizationServerPath is read below, because the URL is
        // built from it.
        SetCurLang(targetLang);
        OverlayCanvas.THIS.ChangingLang(true, targetLang);
        // The overlay is hidden before the file is saved and parsed, and no progress slider is
        // passed.
        ServerLoader.instance.StartLoadFile((x) => {
                OverlayCanvas.THIS.ChangingLang(false);
                SaveLocalizationFile(x);
            }, LocalizationServerPath, null);
    }

    public void StartParseLang(Languages language) {
        SetCurLang(language);
        ReadLocalizationFile();
    }

    private void SetCurLang(Languages language) {
        curLang = language;
        PlayerPrefsController.Language = language;
    }

    public void SaveLocalizationFile(string localizationText) {
        File.WriteAllText(LocaliztionDiscPath, localizationText);
        ParseLangFile(localizationText);
    }

    private void ReadLocalizationFile() {
        ParseLangFile(File.ReadAllText(LocaliztionDiscPath));
    }

    /// <summary>
    /// return localization text by key
    /// returns key if no localization found
    /// </summary>
    public string GetText(string key, params TextDecorator.TextMods[] modifications) {
        // A missing key comes back unchanged, so GetText("L_Warning") with no entry returns
        // "L_Warning" before the modifications are applied.
        string text = localization.ContainsKey(key) ? localization[key] : key;
        return TextController.ApplyModifications(text, modifications);
    }

    private void ParseLangFile(string langFileText) {
        JSONNode langFileRoot = JSON.Parse(langFileText);
        // locale_version is stored before the phrases are read, and each entry under phrases goes
        // into the table through AddSafe.
        PlayerPrefsController.LocalizationVersion = langFileRoot["locale_version"];
        JSONClass phrases = langFileRoot["phrases"].AsObject;
        foreach(KeyValuePair<string, JSONNode> item in phrases) {
            localization.AddSafe(item.Key, item.Value.Value);
        }
        NotifyObservers();
    }
    #region Observer
    List<IObserver> observers = new List<IObserver>();

    public void AddObserver(IObserver o) {
        observers.Add(o);
    }

    public void RemoveObserver(IObserver o) {
        observers.Remove(o);
    }

    public void NotifyObservers() {
        // An entry equal to null is removed and i steps back, so the observer that shifts into
        // slot i is still visited.
        for(int i = 0; i < observers.Count; i++) {
            if(observers[i].Equals(null)) {
                RemoveObserver(observers[i]);
                i--;
            } else
                observers[i].UpdateObserver();
        }
    }
    #endregion Observer
    #region Helpers
    public static string GetJoinTypeLabel(JoinType jType) {
        switch(jType) {
            case JoinType.ALL:
                return "Label_ALL";
            case JoinType.OPEN:
                return "Label_JoinType1";
            case JoinType.INVITE:
                return "Label_JoinType2";
            case JoinType.CLOSE:
                return "Label_JoinType3";
            default:
                return "Label Not Found";
        }
    }

    public static string LangName(Languages language) {
        switch(language) {
            case Languages.RU:
                return "русский";
            case Languages.EN:
                return "english";
            default:
                return "Lang not found";
        }
    }

    /// <summary>
    /// isDescr picks the prefix, so id 5 gives "D_Item5" for a description and "N_Item5" for a
    /// name.
    /// </summary>
    public static string GetItemLabel(int id, bool isDescr) {
        return MutableString.Start
            .Add(isDescr ? "D" : "N")
            .Add("_Item")
            .Add(id)
            .ToString();
    }

    public static string GetStatLabelWithVal(int statID, float statValue) {
        // The "<x>" in the bonus text is replaced by the value in percent form; stat 3, for
        // example, reads the key "D_Bonus3".
        return Instance.GetText("D_Bonus" + statID).Replace("<x>",TextController.ToPercents(statValue));
    }
    #endregion Helpers
}
