/*
 * Tracks the cities of the current map. InitMap stores the ID-to-city table, and UpdateMapCities
 * refreshes every city, recomputes the smallest and largest ID, repositions the arrow and sets the
 * next-island button from whether the last city is captured. Queries find the first uncaptured
 * city and whether the whole island is taken.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapData : MonoBehaviour {
    public static Singleton<MapData> Instance = new Singleton<MapData>();

    public ArrowController arrow;
    private Dictionary<int, MapCity> citiesOnMap;
    private CitiesIDsBounds cityIDsBound = new CitiesIDsBounds();

    /// <summary>
    /// Returns city ID with smallest numeration
    /// </summary>
    public int FirstCityID{ get{ return cityIDsBound.firstCityID; } }

    /// <summary>
    /// Returns city ID with biggest numeration
    /// </summary>
    public int LastCityID { get { return cityIDsBound.lastCityID; } }

    public void InitMap(Dictionary<int, MapCity> citiesOnMap) {
        this.citiesOnMap = citiesOnMap;
        UpdateMapCities();
    }

    public void UpdateMapCities() {
        foreach(KeyValuePair<int, MapCity> city in citiesOnMap) {
            city.Value.UpdateCity();
        }
        cityIDsBound.UpdateBounds(citiesOnMap);
        // Bounds are recomputed before IsCapitalCaptured is read below, because that property
        // checks LastCityID.
        arrow.GetCityPos();
        UIController.Instance.Get.NextIslandButtonState(IsCapitalCaptured);
    }

    public int GetFirstUncapturedID() {
        // int.MaxValue means no city was found, either because the table is empty or because all
        // cities are captured. With cities 3, 4 and 5 and only 3 captured, the result is 4.
        int tempID = int.MaxValue;
        foreach(KeyValuePair<int, MapCity> city in citiesOnMap) {
            if(!PlayerData.Instance.citiesData.IsCapturedCity(city.Key) && city.Key < tempID) {
                tempID = city.Key;
            }
        }
        return tempID;
    }

    public void ChangeIslandUI() {
        // Both callbacks are set, so the dialogue shows OK and Cancel, and Cancel only closes it.
        MessageController.Instance.ShowDialogue(
            LocalizationController.Instance.GetText("L_Warning"),
            LocalizationController.Instance.GetText("L_NextIslandWarning"),
            ServerController.Instance.Get.NextIsland,
            MessageController.Instance.CloseDialogues
            );
    }

    public bool IsCapitalCaptured {
        get {
            return PlayerData.Instance.citiesData.IsCapturedCity(LastCityID);
        }
    }

    public bool IsIslandCaptured {
        get { return GetFirstUncapturedID() == int.MaxValue; }
    }

    public MapCity GetMapCity(int ID) {
        return citiesOnMap.GetSafe(ID);
    }

    public class CitiesIDsBounds {
        public int firstCityID;
        public int lastCityID;

        private void ResetBounds() {
            firstCityID = int.MaxValue;
            lastCityID = 0;
        }

        /// <summary>
        /// Keys {7, 2, 9} give first 2 and last 9, and an empty table leaves int.MaxValue and 0.
        /// </summary>
        public void UpdateBounds(Dictionary<int, MapCity> citiesOnMap) {
            ResetBounds();
            foreach(KeyValuePair<int, MapCity> city in citiesOnMap) {
                UpdateBounds(city.Key);
            }
        }

        private void UpdateBounds(int cityID) {
            if(cityID > lastCityID)
                lastCityID = cityID;
            if(cityID < firstCityID)
                firstCityID = cityID;
        }
    }
}
