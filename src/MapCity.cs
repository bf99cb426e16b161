/*
 * City marker on the map. Enabling it starts an endless spin of its circle sprite, UpdateCity
 * colors that sprite by capture state, and a click opens the city capture window for ID.
 */
using DG.Tweening;
using UnityEngine;

public class MapCity : MonoBehaviour, IObjectClick {
    public int ID;
    [SerializeField]
    private float speed;
    
    [SerializeField]
    private Transform circle;

    private SpriteRenderer renderer;
    private Tween turn;

    private void OnEnable() {
        var loopParams = new TweenParams()
            .SetLoops(-1)
            .SetEase(Ease.Linear);
        
        // The loop count -1 makes the tween repeat forever. The tween is started on every enable,
        // after the one of the last enable is killed.
        turn.Kill();
        // speed is the duration of one turn in seconds, so a larger value spins slower.
        turn = circle.DOLocalRotate(new Vector3(30, 0f, 360), speed, 
            RotateMode.FastBeyond360)
            .SetAs(loopParams);

        // renderer is fetched here, so UpdateCity needs the object to have been enabled first.
        renderer = circle.GetComponent<SpriteRenderer>();
    }

    public void UpdateCity() {
        StaticClasses.City targetCity = StaticData.Instance.Get.GetCity(ID);
        // The sprite is white when this city is captured, red when its condition city is captured,
        // and fully transparent otherwise.
        if(PlayerData.Instance.citiesData.IsCapturedCity(ID)) {
            renderer.color = Color.white;
        } else if (PlayerData.Instance.citiesData.IsCapturedCity(targetCity.condition_city_id)) {
            renderer.color = Color.red;
        } else {
            renderer.color = Color.clear;
        }
    }

    public void Pressed() {       
        UIController.Instance.Get.ActiveWindow(WindowNames.CITY_CAPTURE);
        CityCapture.Instance.Get.UpdateWindow(ID);
        CamCapture.SetPos(transform);
    }
}
