/*
 * Singleton that turns single-finger touches into gameplay once loading completes. A new touch
 * that is not over UI first tries to pick a cube by raycast, and only if no cube is picked does it
 * try to hit a UFO. A picked cube follows the finger until every touch ends, then is handed to the
 * cube manager. TurretsPickable and CubesPickable block pickup per container type. Pickup shows an
 * ashcan particle tip and sometimes a timed sell tip. An optional editor slider sets the base time
 * scale.
 */
using UnityEngine;
using DoozyUI;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class PlayerController : DLSingleton<PlayerController>
{
    public GameObject ui_gold_icon;
    public GameObject ui_timemachine_icon;
    public GameObject ui_main_gem_icon;
    public GameObject ui_attackx2_icon;
    public GameObject ui_coinx2_icon;

    public Slider speedSliderForEditor;
    bool turretsPickable = true;

    public bool TurretsPickable
    {
        get { return this.turretsPickable; }
        set { this.turretsPickable = value; }
    }

    bool cubesPickable = true;

    public bool CubesPickable
    {
        get { return this.cubesPickable; }
        set { this.cubesPickable = value; }
    }

    Transform pickedCube = null;

    GameObject sellCubeTip = null;

    GameObject ashcanTipRes = null;
    GameObject ashcanTip = null;

    void Start()
    {
        ashcanTipRes = Resources.Load<GameObject>(GameSettings.RES_ASHCAN_TIP);
    }

    void OnEnable()
    {
        if (null != speedSliderForEditor)
        {
            speedSliderForEditor.onValueChanged.AddListener(OnSpeedSliderValueChanged);
            SwitchSpeedSlider(false);
        }
    }

    void OnDisable()
    {
        if (null != speedSliderForEditor)
        {
            speedSliderForEditor.onValueChanged.RemoveListener(OnSpeedSliderValueChanged);
        }
    }

    void OnSpeedSliderValueChanged(float value)
    {
        // Slider values are divided by 5, so 5 gives 1.0 and 10 gives 2.0; SceneLoader's double
        // speed multiplies this stored base.
        GameSettings.baseTimeScale = value / 5.0f;

        Time.timeScale = GameSettings.baseTimeScale;
    }

    public void SwitchSpeedSlider(bool value)
    {
        if (null != speedSliderForEditor)
            speedSliderForEditor.gameObject.SetActive(value);
    }

    void Update()
    {
        if (!GameManager.Instance.GameIsLoadCompleted)
            return;

        if (IsTouchDown)
        {
            TryPickupCube();
            if (null == pickedCube)
            {
                TryTouchUFO();
            }
        }
        else if (IsTouchUp && pickedCube)
        {
            // The drop happens only once no touch remains, and it runs before the move below, so
            // MovePickedCube only runs while a touch exists for TouchPosition to read.
            DropCube(pickedCube.GetComponent<Cube>());
        }

        if (pickedCube)
            MovePickedCube();
    }

    void TryTouchUFO()
    {
        Ray clickRay = GameManager.MainCamera.ScreenPointToRay(TouchPosition);
        RaycastHit hitInfo;
        // Shifts 1 by the UFO layer index to build a single-layer mask, and rays reach 1000 units.
        LayerMask layerMask = (1 << LayerMask.NameToLayer(GameSettings.LAYER_UFO));
        if (Physics.Raycast(clickRay, out hitInfo, 1000, layerMask))
        {
            AdsManager.Instance.DestroyUFO();

            UICaller.SHOW_UFO_AD_WINDOW();

            // Keeps a saved running count of UFO taps and broadcasts the new total, for example 4
            // after the fourth tap.
            int exclickufo = SaveData.GetInt("exclickufo", 0);
            ++exclickufo;
            SaveData.SetInt("exclickufo", exclickufo);
            Messenger<string, int>.Broadcast(DLEvents.GAME_SIGNAL, "clickufo", exclickufo);
        }
    }

    void TryPickupCube()
    {
        if (pickedCube)
            return;

        Ray clickRay = GameManager.MainCamera.ScreenPointToRay(TouchPosition);
        RaycastHit hitInfo;
        LayerMask layerMask = (1 << LayerMask.NameToLayer(GameSettings.LAYER_CUBE));
        if (Physics.Raycast(clickRay, out hitInfo, 1000, layerMask))
        {
            // Locked cubes are refused, and PickupCube sets Locked on the cube it takes.
            if (hitInfo.transform.GetComponent<Cube>().Locked)
            {
                pickedCube = null;
                return;
            }

            pickedCube = hitInfo.transform;
            Cube cubeInfo = pickedCube.GetComponent<Cube>();
            // Turret and merge containers each have their own switch; cubes in any other container
            // type pass both checks.
            if (cubeInfo.Container is ContainerOnTurret && !turretsPickable)
            {
                pickedCube = null;
                return;
            }
            if (cubeInfo.Container is ContainerOnMerge && !cubesPickable)
            {
                pickedCube = null;
                return;
            }

            PickupCube(cubeInfo);
        }
    }

    void PickupCube(Cube cube)
    {
        // Kills running tweens on the transform so none of them fights the finger-driven position.
        cube.transform.DOKill();

        cube.Dragging = true;
        cube.Locked = true;
        if (cube.Container is ContainerOnMerge)
        {
            cube.GetComponent<FIMSpace.Jiggling.FJiggling_Simple>().StartJiggle();
            Messenger<Cube, int>.Broadcast(TutorialEvents.CUBE_PICKED, cube, 0);
        }
        else if (cube.Container is ContainerOnTurret)
        {
            Messenger<Cube, int>.Broadcast(TutorialEvents.CUBE_PICKED, cube, 0);
        }

        // The sell tip needs the tutorial past MOVE_TURRET, selling passed and no cube sold yet,
        // and then appears on about 30% of pickups.
        if (SaveData.TUTORIAL_PHASE.VALUE > TutorialPhase.MOVE_TURRET
                && SaveData.CUBE_SELLING_PASSED.VALUE
                && !SaveData.SOLD_CUBE.VALUE
                && Random.Range(0f, 1f) < 0.3f)
        {
            if (null == sellCubeTip)
            {
                Canvas canvas = UIManager.GetMasterCanvas(true).Canvas;
                GameObject tipRes = Resources.Load<GameObject>(GameSettings.RES_SELL_CUBE_TIP);
                sellCubeTip = GameObject.Instantiate(tipRes, canvas.transform);

                // Maps the ashcan's world position to screen space through the main camera, then
                // into canvas local space through the UI camera, and lifts it 80 units so the tip
                // sits above the ashcan.
                RectTransform canvasRect = canvas.transform as RectTransform;
                Vector3 thePoint = GameManager.MainCamera.WorldToScreenPoint(GameManager.Instance.CubeManager.AshcanContainer.transform.position);
                Camera uiCamera = DLSingleton<UICamera>.Instance.uiCamera;

                Vector2 localPoint;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, thePoint, uiCamera, out localPoint);
                localPoint.y = localPoint.y+80;
                sellCubeTip.GetComponent<RectTransform>().anchoredPosition = localPoint;

                // The tip removes itself after 3 seconds of unscaled time, and the field is
                // cleared so a later qualifying pickup can create a new one.
                DOVirtual.DelayedCall(3f, delegate ()
                {
                    if (null != sellCubeTip)
                    {
                        Destroy(sellCubeTip);
                        sellCubeTip = null;
                    }
                }, true);
            }
        }

        if (SaveData.TUTORIAL_PHASE.VALUE > TutorialPhase.MOVE_TURRET)
        {
            if (null == ashcanTip)
            {
                // The ashcan tip is created once, rotated 45 degrees about Y, and then reused by
                // showing it and replaying its particles.
                ashcanTip = GameObject.Instantiate(ashcanTipRes,
                    GameManager.Instance.CubeManager.AshcanContainer.transform.position,
                    Quaternion.Euler(new Vector3(0, 45, 0)));
            }

            ashcanTip.SetActive(true);
            ashcanTip.GetComponent<ParticleSystem>().Play();
        }
    }

    void DropCube(Cube cube)
    {
        // Placement is left to the cube manager; this method only ends dragging, releases the held
        // cube and stops the tip's particles without hiding it.
        GameManager.Instance.CubeManager.DropCube(cube, null);
        cube.Dragging = false;
        pickedCube = null;

        if (null != ashcanTip)
            ashcanTip.GetComponent<ParticleSystem>().Stop();
    }

    void MovePickedCube()
    {
        // Uses the cube's current screen depth so ScreenToWorldPoint maps the finger to a point at
        // the cube's distance; the height is then fixed at 3 plus DRAG_OFFSET.
        Vector3 val = new Vector3(TouchPosition.x, TouchPosition.y, GameManager.MainCamera.WorldToScreenPoint(pickedCube.position).z);
        Vector3 vo = GameManager.MainCamera.ScreenToWorldPoint(val);
        pickedCube.position = new Vector3(vo.x, 3f, vo.z) + GameSettings.DRAG_OFFSET;
    }

    Vector3 TouchPosition { get { return Input.GetTouch(0).position; } }
    bool IsTouchDown
    {
        get
        {
            if (IsTouchedUI)
                return false;

            // Only a first touch in its Began phase counts, and not when UI lies under it.
            return Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began;
        }
    }
    /// <summary>
    /// True only with no touches at all, so lifting one of two fingers keeps the drag going.
    /// </summary>
    bool IsTouchUp { get { return Input.touchCount < 1; } }
    bool IsTouchedUI
    {
        get
        {
            // Returning early on zero touches keeps TouchPosition from reading a touch that is not
            // there.
            if (Input.touchCount <= 0)
                return false;

            foreach (Touch touch in Input.touches)
            {
                if (IsPointerOverGameObject())
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool IsPointerOverGameObject()
    {
        // Raycasts every UI raycaster at the first touch's position, and any hit at all counts as
        // over UI.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.pressPosition = new Vector2(TouchPosition.x, TouchPosition.y);
        eventData.position = new Vector2(TouchPosition.x, TouchPosition.y);

        List<RaycastResult>  raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);

        return raycastResults.Count > 0;
    }
}
