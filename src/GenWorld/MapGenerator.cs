using System.Collections.Generic;
using UnityEngine;

namespace GenWorld
{
    /// <summary>
    /// Builds the global map from the city markers placed under citiesRoot: registers them with
    /// MapData, surrounds them with water and coast and limits the map camera to them. The map lies
    /// in the x/z plane; the bounds Rect holds x = xMin, y = zMax, width = xMax, height = zMin, as
    /// WaterCoastController and CamerasController read it.
    /// </summary>
    public class MapGenerator : MonoBehaviour
    {
        [SerializeField] private Transform citiesRoot;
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
            MapData.Instance.Get.InitMap(cities);
            waterCoast.InitWater(bounds);
            CamerasController.Instance.SetMapBounds(bounds);
        }
    }
}
