using System.Collections.Generic;
using UnityEngine;

namespace GenWorld
{
    // Registers the city markers under citiesRoot with MapData, lays water around them and bounds the map camera.
    // Bounds as WaterCoastController and CamerasController read them: x = xMin, y = zMax, width = xMax, height = zMin.
    public class MapGenerator : MonoBehaviour
    {
        [SerializeField] private Transform citiesRoot;
        [SerializeField] private MapData mapData;
        [SerializeField] private WaterCoastController waterCoast;
        [SerializeField] private float margin;

        private void Start()
        {
            var cities = new Dictionary<int, MapCity>();
            var bounds = new Rect(float.MaxValue, float.MinValue, float.MinValue, float.MaxValue);
            foreach (MapCity city in citiesRoot.GetComponentsInChildren<MapCity>(true))
            {
                cities.Add(city.ID, city);
                Vector3 pos = city.transform.position;
                bounds.x = Mathf.Min(bounds.x, pos.x - margin);
                bounds.width = Mathf.Max(bounds.width, pos.x + margin);
                bounds.height = Mathf.Min(bounds.height, pos.z - margin);
                bounds.y = Mathf.Max(bounds.y, pos.z + margin);
            }
            mapData.InitMap(cities);
            waterCoast.InitWater(bounds);
            CamerasController.Instance.SetMapBounds(bounds);
        }
    }
}
