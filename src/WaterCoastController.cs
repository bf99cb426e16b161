/*
 * Builds a sea border around a rectangular map and animates it. The Rect's x, y, width and height
 * act as left, top, right and bottom edges. InitWater tiles water around a widened copy of those
 * edges, then InitCoasts puts shoreline and corner pieces just outside the original edges, all as
 * children of this object. FixedUpdate scrolls the water material and pulses foam on each coast
 * material.
 */
using UnityEngine;
using GenWorld;

/// <summary>
/// Управляет полоской береговой линии с анимацией пены и через неё волнами
/// </summary>
public class WaterCoastController : MonoBehaviour {
    [Header ("Water")]
    [SerializeField] private GameObject waterPrefab;
    [SerializeField] private Material mat;    
    [SerializeField] private int waterLinesCount;
    /// <summary>
    /// Wave offset written to the water material; it grows by fixedDeltaTime/10 per physics step
    /// and wraps to 0 once it reaches 7.9.
    /// </summary>
    private float move = 0; // смещение волн по диагонали на плоскости

    [Header ("Coasts")]
    [SerializeField] private GameObject coastPrefab;
    [SerializeField] private GameObject coastCornerPrefab;
    [SerializeField] private Material[] coasts;
    [SerializeField] private float coastSpeed;

    private const int WATER_BLOCK_SIZE = 20; // Размер блока воды
    private const float COAST_BLOCK_SIZE = 5; // размер блока береговой линии 

    // Заполняет прямоугольник карты водой
    public void InitWater (Rect mapBounds) {
        Rect realtMapBounds = new Rect (mapBounds);
        mapBounds = MapBoundsWithOffset (mapBounds, false);

        // Walks columns left to right in 20-unit steps; for each column, j rows go inward from the
        // widened top and bottom edges, so each column gets waterLinesCount tiles per side.
        for (int i = (int)mapBounds.x; i <= mapBounds.width; i += WATER_BLOCK_SIZE) {
            for (int j = 0; j < waterLinesCount; j++) {
                GenerateWater (
                    i,
                    mapBounds.y - j * WATER_BLOCK_SIZE,
                    i,
                    mapBounds.height + j * WATER_BLOCK_SIZE,
                    waterPrefab
                );
            }
        }
        // Same for rows, bottom to top, with tiles stepping inward from the left and right edges;
        // corner areas are reached by both loops.
        for (int i = (int)mapBounds.height; i <= mapBounds.y; i += WATER_BLOCK_SIZE) {
            for (int j = 0; j < waterLinesCount; j++) {
                GenerateWater (
                    mapBounds.x + j * WATER_BLOCK_SIZE,
                    i,
                    mapBounds.width - j * WATER_BLOCK_SIZE,
                    i,
                    waterPrefab
                );
            }
        }  

        InitCoasts (realtMapBounds);
    }

    private void InitCoasts (Rect mapBounds) {
        LogController.Log (mapBounds.x + " " + mapBounds.width, LogController.LogType.Info);

        // Number of 5-unit pieces per side. For edges -100 and 100 this is 200/5 = 40, and the
        // countdown below runs 41 times, placing pieces from -99.9 to 100.1.
        Vector2 count = new Vector2 ((Mathf.Abs (mapBounds.x) + Mathf.Abs (mapBounds.width)) / COAST_BLOCK_SIZE,
                                    (Mathf.Abs (mapBounds.y) + Mathf.Abs (mapBounds.height)) / COAST_BLOCK_SIZE);
        float x = mapBounds.x + 0.1f; // без этого (часть блоков не встаёт на своё место)

        for (int i = (int)count.x; i >= 0; i--) {
            GenerateCoast (x, mapBounds.y + COAST_BLOCK_SIZE, -90, coastPrefab);
            GenerateCoast (x, mapBounds.height - COAST_BLOCK_SIZE, 90, coastPrefab);
            x += COAST_BLOCK_SIZE;
        }

        x = mapBounds.y - 0.1f; // без этого (часть блоков не встаёт на своё место)
        for (int i = (int)count.y; i >= 0; i--) {
            GenerateCoast (mapBounds.x - COAST_BLOCK_SIZE, x, 0, coastPrefab);
            GenerateCoast (mapBounds.width + COAST_BLOCK_SIZE, x, 180, coastPrefab);
            x -= COAST_BLOCK_SIZE;
        }

        GenerateCoast (mapBounds.x - COAST_BLOCK_SIZE, mapBounds.y + COAST_BLOCK_SIZE, -90, coastCornerPrefab);
        GenerateCoast (mapBounds.x - COAST_BLOCK_SIZE, mapBounds.height - COAST_BLOCK_SIZE, 0, coastCornerPrefab);
        GenerateCoast (mapBounds.width + COAST_BLOCK_SIZE, mapBounds.y + COAST_BLOCK_SIZE, 180, coastCornerPrefab);
        GenerateCoast (mapBounds.width + COAST_BLOCK_SIZE, mapBounds.height - COAST_BLOCK_SIZE, 90, coastCornerPrefab);
    }

    private Rect MapBoundsWithOffset (Rect mapBounds, bool isCoast) {
        // Widens each edge outward, with top growing upward and bottom downward. With
        // waterLinesCount 3 and isCoast false, offset = 10 + 20 * 2 = 50, so edges (-100, 100,
        // 100, -100) become (-150, 150, 150, -150).
        int offset = 10 + WATER_BLOCK_SIZE * (waterLinesCount - (isCoast ? 0 : 1));
        return new Rect (mapBounds.x - offset, mapBounds.y + offset,
                         mapBounds.width + offset, mapBounds.height - offset);
    }

    private void GenerateCoast (float x, float y, float angle, GameObject prefab) {
        GameObject g = Instantiate (prefab, transform);

        g.transform.localPosition = new Vector3 (x, y, 0);
        g.transform.localEulerAngles = new Vector3 (0, 0, angle);
    }

    private void GenerateWater (float l, float t, float r, float d, GameObject prefab) {
        GameObject g1 = Instantiate (prefab, transform);
        g1.transform.localPosition = new Vector3 (l, t, 0.19f);
        GameObject g2 = Instantiate (prefab, transform);
        g2.transform.localPosition = new Vector3 (r, d, 0.19f);
    }

    private void FixedUpdate () {
        UpdateWaterAnim ();
        UpdateCoastAnim ();
    }

    private void UpdateWaterAnim () {
        // The reset happens before adding; at a 0.02 s fixed step, 7.9 is reached after about 79
        // seconds.
        if (move >= 7.9f)
            move = 0;
        move += Time.fixedDeltaTime / 10;
        mat.SetFloat ("_PositionMove", move);
    }

    private void UpdateCoastAnim () {
        for (int i = 0; i < coasts.Length; i++) {
            // The same foam value goes to each coast material, oscillating between 1 and 5 at a
            // rate set by coastSpeed.
            coasts[i].SetFloat ("_foam_delta", PingPong (Time.time * coastSpeed, 1, 5));
        }
    }

    /// <summary>
    /// Shifts Mathf.PingPong into the range min to max: with min 1 and max 5, t = 6 gives
    /// PingPong(6, 4) = 2, which is returned as 3.
    /// </summary>
    private float PingPong (float t, float minLength, float maxLength) {
        return Mathf.PingPong (t, maxLength - minLength) + minLength;
    }

    /// <summary>
    /// Immutable pairing of a position with an offset, exposed through read-only properties.
    /// </summary>
    struct PosOffset    // Структура для хранения смещений объекта
    {
        private float x;
        private float y;
        private float offsetX;
        private float offsetY;

        public PosOffset(float x, float y, float offsetX, float offsetY)
        {
            this.x = x;
            this.y = y;

            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        public float X { get { return x; } }
        public float Y { get { return y; } }

        public float OffsetX { get { return offsetX; } }
        public float OffsetY { get { return offsetY; } }
    }
}
