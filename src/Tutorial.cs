using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using GenWorld;
using TMPro;

/// <summary>
/// Класс для прохождения туториала
/// </summary>
public class Tutorial : MonoBehaviour {

    [SerializeField] private GameObject tutorContent;   // контент туториала
    [SerializeField] private RectTransform mask;        // маска для выделения нужной области и её положения
    [SerializeField] private TutorStep[] steps;         // Этапы туториала 
    [SerializeField] private Camera capitalCam;         // камера столицы
    [SerializeField] private Camera uicam;              // UI камера
    [SerializeField] private Canvas canvas;             // Канвас
    [SerializeField] private TextMeshProUGUI label;     // Label для вывода текста обучения

    private int curStepID;                              // id текущего этапа

    /// <summary>
    /// Step id whose completion marks the whole tutorial as passed.
    /// </summary>
    private const int LAST_STEP_ID = 80;

    /// <summary>
    /// Этап обучения
    /// </summary>
    [System.Serializable]
    public class TutorStep {
        [SerializeField] string name; // имя для лога
        public int id; // id шага для инвентаря 

        public bool isHaveMask; // используется ли маска
        [SerializeField] private Transform target; // объект, на который происходит наводка
        /// <summary>
        /// The cast throws if the assigned target is a plain Transform and not a RectTransform.
        /// </summary>
        public RectTransform Target { // свойство транфсфома с разными типами
            get => (RectTransform)target;
            set => target = value;
        }
        /// <summary>
        /// A zero vector means the mask takes the target's own size and position.
        /// </summary>
        public Vector2 sizes;           // ручной размер маски
        public bool isTargetCenteScreen;
        public UnityEvent action; // действие для перехода к след этапу
        public StepAdditionalElems[] elems; // дополнительные объекты для обозначения шага
        public Button button; // кнопка для перехода к след этапу

        /// <summary>
        /// Дополнительные объекты для отображения на этапе
        /// </summary>
        [System.Serializable]
        public class StepAdditionalElems {
            [SerializeField] bool isText; // используется ли текст
            [SerializeField] RectTransform elem; // объект
            [SerializeField] Rect elemState; // данные состояния для объекта 

            public void SetElem () {
                elem.gameObject.SetActive (true);
                elem.SetRect (elemState);
            }

            public void Deact () {
                elem.gameObject.SetActive (false);
            }
        }
    }

    void Start () {       
        // Before the first step, moves the camera away from the global map while the tutorial is
        // unfinished.
        if (!PlayerData.Instance.tutorialData.IsTutorDone (LAST_STEP_ID)) // если обучение не пройдено переносим глобал камеру в столицу
            CamerasController.Instance.SwitchLocation ();

        StepTutor (); // первый шаг обучения
    }

    private void StepTutor () {        
        // The limit 9 matches the nine StepCB handlers; the steps array must hold at least this
        // many entries or indexing fails.
        if (curStepID >= 9 || PlayerData.Instance.tutorialData.IsTutorDone (LAST_STEP_ID)) { // проверка на завершение туториала
            tutorContent.SetActive (false);
            return;
        }

        tutorContent.SetActive (true); // активирует контент обучения

        TutorStep curStep = steps[curStepID]; // берем данные текущего шага

        mask.gameObject.SetActiveSafe (curStep.isHaveMask); // выставляем состояние маски

        // Text key is built from the step's id, not from its index in the array.
        label.text = LocalizationController.Instance.GetText ($"L_Tutor_Step_{curStep.id}");// получаем текст текущего шага

        if (curStep.isHaveMask) {
            if (curStep.sizes != Vector2.zero) { // вручную выставлен размер маски
                // A world-space target must be projected with the camera currently showing its
                // location.
                Camera cam = CamerasController.IsCapital ?
                            CamerasController.Instance.capitalCam.camera :
                            CamerasController.Instance.globalCam.camera;

                if (curStep.isTargetCenteScreen) {
                    mask.anchoredPosition = Vector3.zero;
                } else {
                    mask.position = cam.WorldToScreenPoint (curStep.Target.position); // выставляем положение маски на объекте
                }

                mask.sizeDelta = curStep.sizes; // задаем размер маски
            } else {
                mask.sizeDelta = curStep.Target.sizeDelta; // задаем размер маски в размер объекта

                Vector2 outPos;
                // The computed outPos is not read afterwards; the mask is placed from the target's
                // world position below.
                RectTransformUtility.ScreenPointToLocalPointInRectangle (GetComponent<RectTransform>(), curStep.Target.anchoredPosition, uicam, out outPos);

                mask.position = curStep.Target.position; // выставляем положение маски на объекте
            }
        }

        if (curStep.elems != null) {
            for (int i = 0; i < curStep.elems.Length; i++) // выставляем дополнительные объкты шага
                curStep.elems[i].SetElem ();
        }
    }

    private void DeactStepElems () { // отписываем дополнительные объекты шага
        // Throws if the current step's elems is null, unlike the null check in StepTutor.
        for (int i = 0; i < steps[curStepID].elems.Length; i++)
            steps[curStepID].elems[i].Deact ();
    }

    /// <summary>
    /// Each StepCBn is meant to be bound to one step's action; the id is advanced before StepTutor
    /// reads the next step.
    /// </summary>
    public void StepCB1 () { // действие при нажатии на кнопку в тутор окне на этом этапе
        curStepID++;
        StepTutor ();
    }

    public void StepCB2 () { // действие при нажатии на кнопку в тутор окне на этом этапе
        curStepID++;

        UIController.Instance.Get.ActiveWindow (WindowNames.ARMY_POS_CONTROLLER);  

        StepTutor ();
    }

    public void StepCB3 () {// действие при нажатии на кнопку в тутор окне на этом этапе
        curStepID++;
        StepTutor ();
    }

    public void StepCB4 () { // действие при нажатии на кнопку в тутор окне на этом этапе
        curStepID++;
        UIController.Instance.Get.CloseWindow ();
        StepTutor ();
    }

    public void StepCB5 () { // действие при нажатии на кнопку в тутор окне на этом этапе
        curStepID++;
        StepTutor ();
    }

    public void StepCB6 () { // действие при нажатии на кнопку в тутор окне на этом этапе
        curStepID++;
        StepTutor ();
    }

    public void StepCB7 () { // действие при нажатии на кнопку в тутор окне на этом этапе
        curStepID++;
        UIController.Instance.Get.CloseWindow ();
        // Switching location first so SetCamToCity acts on the city view.
        CamerasController.Instance.SwitchLocation ();
        CamerasController.Instance.SetCamToCity ();
        StepTutor ();
    }

    public void StepCB8 () { // действие при нажатии на кнопку в тутор окне на этом этапе
        curStepID++;
        // Simulates a press on the first city not yet captured.
        MapData.Instance.Get.GetMapCity (MapData.Instance.Get.GetFirstUncapturedID()).Pressed ();
        StepTutor ();
    }    

    public void StepCB9 () { // действие при нажатии на кнопку в тутор окне на этом этапе
        curStepID++;
        StepTutor ();
    }

    /// <summary>
    /// Order matters: progress is sent with the current id before the action advances curStepID.
    /// </summary>
    public void ButtonPress () { // нажатие на кнопку для перехода к след этапу обучения
        DeactStepElems ();

        ServerController.Instance.Get.SetTutorialStep (steps[curStepID].id); // отправляем данные на сервер о текущем этапе туториала 

        // The button's own onClick runs first, then the step action.
        if (steps[curStepID].button != null)
            steps[curStepID].button.onClick.Invoke ();

        steps[curStepID].action.Invoke ();
    }
}
