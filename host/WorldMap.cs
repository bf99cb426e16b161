using System.Collections.Generic;
using UnityEngine;

// Stands in for the missing map generator (GenWorld): hands the scene's city markers to MapData and lays water and camera bounds around them.
public class WorldMap : MonoBehaviour
{
    private void Start()
    {
        Dictionary<int, MapCity> cities = new Dictionary<int, MapCity>();
        foreach (MapCity city in GetComponentsInChildren<MapCity>(true))
            cities[city.ID] = city;
        // x: left, y: top, width: right, height: bottom, as WaterCoastController and CamerasController read it.
        Rect bounds = new Rect(-20, 20, 20, -20);
        MapData.Instance.Get.InitMap(cities);
        GetComponentInChildren<WaterCoastController>().InitWater(bounds);
        CamerasController.Instance.SetMapBounds(bounds);
    }
}
