/*
 * Gives a placed component a patrol route and the editor controls for it, and draws a helper
 * rectangle outline. LineRect traces a closed rectangle with a LineRenderer and picks random
 * points inside it. PatrolComponentBase adds a PatrolPathSet in Awake and passes speed, loop and
 * pause state to it. It saves and loads the route as JSON and builds its toggles, slider and
 * button only when first used. During multiplayer play on the server it sends index and position
 * every five seconds, and the receiving copies snap to those values.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

using UnityEngine.Networking;
public class LineRect : MonoBehaviour
{
    LineRenderer line;
    /// <summary>
    /// Picks a point uniformly inside the rectangle centred on the object; e.g. Width 4 at x = 10
    /// gives x in [8, 12].
    /// </summary>
    public Vector2 GetRandomPos()
    {
        return new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f) * Width + transform.position.x,
        UnityEngine.Random.Range(-0.5f, 0.5f) * Height + transform.position.y);
    }
    float width = 1;
    float height = 1;
    public void SetEnable(bool active) {
        gameObject.SetActive(active);
    }
    public float Width {
        get {return width;}
        // Changing either size redraws at once, so the outline always matches Width and Height.
        set {width = value; UpdateDraw();}
    }
    public float Height
    {
        get {return height; }
        set { height = value; UpdateDraw(); }
    }
    private void Awake()
    {
        line = GetComponent<LineRenderer>();
        // Five positions because the last corner repeats the first to close the outline.
        line.positionCount = 5;
        // Corners are local offsets, so the outline moves with the object without being redrawn.
        line.useWorldSpace = false;
        UpdateDraw();

    }
    public void UpdateDraw()
    {
        var points = new System.Collections.Generic.List<Vector3>();
        // Corners go clockwise from the top-left at z = -5, each half a width or height from the
        // centre.
        points.Add(new Vector3(-0.5f * Width, 0.5f * Height, -5));
        points.Add(new Vector3(0.5f * Width, 0.5f * Height, -5));
        points.Add(new Vector3(0.5f * Width, -0.5f * Height, -5));
        points.Add(new Vector3(-0.5f * Width, -0.5f * Height, -5));
        points.Add(new Vector3(-0.5f * Width, 0.5f * Height, -5));
        line.SetPositions(points.ToArray());
    }
}


public class PatrolComponentBase : ComponentBase
{
    /// <summary>
    /// With the switch off the path set stays paused whatever the pause value; with it on it
    /// follows m_IsPause.
    /// </summary>
    public bool needSaveStateInStoryMode;

    public bool isPatrolLoop=false;
    public float stayTimePerPoint;
    protected NetComponent m_NetComponent;

    protected static GameObject m_PathPointPrefab;
    protected PatrolPathSet m_patrolPathSet;

    protected CustomToggle m_PatrolToggle;

    protected CustomSlider m_PatrolSpeedSlider;

    protected CustomToggle m_PatrolLoopToggle;

    protected CustomButton m_PlacePointButton;

    protected Vector3 m_Position_ToggleOfLoop_Position = new Vector3(-150, -100, 0.0f);
    protected Vector3 m_Position_ToggleOfActivePatrol = new Vector3(-150, -75, 0.0f);

    protected Vector3 m_Position_SliderOfPatrolSpeed = new Vector3(0, -50, 0.0f);
    [HideInInspector]
    public int CurrentPatrolIndex = -1;

    [HideInInspector]
    public LitVector3 CurrentPosition;

    public override bool isPause
    {
        set
        {
            base.isPause = value;
            if (m_patrolPathSet != null)
            {
                if (isSwitchOn)
                {
                    m_patrolPathSet.isPause = m_IsPause;

                }
                else
                {
                    m_patrolPathSet.isPause = true;
                }
                
            }
        }
        get
        {
            return base.isPause;
        }
    }

    public bool canEditPatrolSpeed = true;
    public float patrolSpeed = 1;
    protected override void Awake()
    {
        base.Awake();
        m_patrolPathSet = gameObject.AddComponent<PatrolPathSet>();
        m_NetComponent = GetComponent<NetComponent>();
        
    }
    public override void Run()
    {
        // stayTimePerPoint is copied in before StartPatrol so a subclass can change it beforehand.
        base.Run();
        if (m_patrolPathSet != null)
        {   
            m_patrolPathSet.stayTimePerPoint = stayTimePerPoint;
            m_patrolPathSet.StartPatrol();


            // Syncing starts only when there is a route to move along (two or more points), in
            // multiplayer, on the server; first send after 5 s, then every 5 s.
            if (m_patrolPathSet.PathPointsList.Count > 1 && GameConfig.gameMode == GameMode.MultiPlaying && NetworkServer.active)
            {
                InvokeRepeating("SyncPosition", 5.0f, 5.0f);
            }
        }
    }
    public override void Stop()
    {
        base.Stop();
        if (m_patrolPathSet != null)
        {
            m_patrolPathSet.StopPatrol();
            if (GameConfig.gameMode == GameMode.MultiPlaying && NetworkServer.active)
            {
                CancelInvoke("SyncPosition");
            }
        }
    }

    /// <summary>
    /// Sends "index,x,y" with two decimals in invariant culture, e.g. "2,3.50,-1.25", so
    /// FixedCurrentState parses it the same on every machine.
    /// </summary>
    protected void SyncPosition() {
        m_NetComponent.DoActionSync((int)PatrolActionType.SyncPostion, string.Format("{0},{1},{2}", m_patrolPathSet.patrolIndex, transform.position.x.ToString("F2", System.Globalization.CultureInfo.InvariantCulture), transform.position.y.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
    }


    public override JsonData WriteToJsonData()
    {
        JsonData jsonData = base.WriteToJsonData();
        if (m_patrolPathSet != null)
        {
            // The points are serialised to a JSON string stored inside the field, so
            // ConfigWithJsonData reads it back as a string and parses it again.
            var pointList = new System.Collections.Generic.List<LitVector3>();
            foreach (var point in m_patrolPathSet.PathPointsList)
            {
                pointList.Add(new LitVector3(point));
            }

            string json = JsonMapper.ToJson(pointList);
            jsonData["PathPointsList"] = json;
            jsonData["IsSetPatrol"] = true;
            // Stores the scaled speed: slider value 1.0 is saved as 1.6, the same value given to
            // MoveSpeed.
            jsonData["PatrolSpeed"] = patrolSpeed * 1.6f;
            jsonData["IsPatrolLoop"] = isPatrolLoop;
        }
        else
        {
            jsonData["IsSetPatrol"] = false;
        }
        return jsonData;
    }


    public static GameObject PathPointPrefab
    {
        get
        {
            // Loaded once and cached in a static field shared by every patrol component.
            if (m_PathPointPrefab == null) m_PathPointPrefab = Resources.Load("Prefabs/Components/Helper_PathPoint") as GameObject;
            return m_PathPointPrefab;
        }
    }
    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // Needs an existing path set, which Awake creates; an empty point list leaves the path set
        // untouched.
        if ((bool)jsonData["IsSetPatrol"])
        {
            string json = (string)jsonData["PathPointsList"];
            var pointList = JsonMapper.ToObject<System.Collections.Generic.List<LitVector3>>(json);
            if (pointList.Count > 0)
            {
                m_patrolPathSet.enabled = true;
                if (canEditPatrolSpeed)
                {
                    // LitJson gives numbers back as double, hence the double cast; dividing by 1.6
                    // undoes the save scaling (1.6 becomes 1.0).
                    patrolSpeed = ((float)(double)jsonData["PatrolSpeed"]) / 1.6f;
                    m_patrolPathSet.MoveSpeed = patrolSpeed * 1.6f;
                }
                isPatrolLoop = (bool)jsonData["IsPatrolLoop"];
                m_patrolPathSet.isLoop = isPatrolLoop;

                foreach (var point in pointList)
                {
                    // Each saved point spawns a path-point helper in the component layer and
                    // registers it, rebuilding the route in saved order.
                    var pointGO = ComponentPicker.PlaceComponent(PathPointPrefab, MapCreater.instance.componentLayer, point.Parse(), false);
                    m_patrolPathSet.AddNewPathPoint(pointGO);
                }
            }
        }
    }

    public PatrolPathSet patrolPathSet { get { return m_patrolPathSet; } }

    protected CustomToggle PatrolToggle{
        get
        {
            if (m_PatrolToggle == null)
            {
                m_PatrolToggle = CommonTools.CreateToggle("启用巡逻", m_Position_ToggleOfActivePatrol, true, customUiController.GetRectTransform());
                // The static CurrentEditPathSet marks which component's route the editor is
                // working on; selecting, toggling or placing points sets it to this one.
                PatrolPathSet.CurrentEditPathSet = m_patrolPathSet;
                UpdatePatrolParameters();

                m_PatrolToggle.onValueChanged.AddListener((bool isOn) =>
                {
                    // Turning on re-enables the path set and shows the controls; the speed slider
                    // only if speed is editable.
                    if (isOn)
                    {
                        m_patrolPathSet.enabled = true;
                        PatrolPathSet.CurrentEditPathSet = m_patrolPathSet;
                        UpdatePatrolParameters();

                        PlacePointButton.gameObject.SetActive(true);
                        PatrolSpeedSlider.gameObject.SetActive(canEditPatrolSpeed);


                        PatrolLoopToggle.gameObject.SetActive(true);
                    }
                    else
                    {

                        PatrolSpeedSlider.gameObject.SetActive(false);
                        PatrolLoopToggle.gameObject.SetActive(false);

                        PlacePointButton.gameObject.SetActive(false);
                        // Turning off removes the route and disables the path set, so the points
                        // are lost rather than hidden.
                        m_patrolPathSet.RemovePartol();
                        m_patrolPathSet.enabled = false;
                    }

                   
                });
            }
            return m_PatrolToggle;
        }
    }

    public void AutoSelectPathPoint() {
        ComponentPicker.instance.AutoPickComponent(PathPointPrefab);
    }

    public void UpdatePatrolParameters() {
        // Applies the same ×1.6 scaling used when saving and in the speed slider.
        m_patrolPathSet.MoveSpeed = patrolSpeed * 1.6f;
        m_patrolPathSet.isLoop = isPatrolLoop;
    }

    protected CustomToggle PatrolLoopToggle{
        get{
            if (m_PatrolLoopToggle == null)
            {
                m_PatrolLoopToggle = CommonTools.CreateToggle("循环", m_Position_ToggleOfLoop_Position, isPatrolLoop, customUiController.GetRectTransform());

                m_PatrolLoopToggle.onValueChanged.AddListener((bool isOn) =>
                {
                    isPatrolLoop = isOn; 
                    m_patrolPathSet.isLoop = isOn;
                    // Redraws the route line so the closing segment shows or hides with the loop
                    // setting.
                    m_patrolPathSet.UpdateLineInfo();

                });
            }
            return m_PatrolLoopToggle;
        }
    }

    CustomSlider PatrolSpeedSlider
    {
        get
        {
            if (m_PatrolSpeedSlider == null)
            {
                // Range 0.2–2.0 in display units; the listener scales the chosen value by 1.6 into
                // MoveSpeed.
                m_PatrolSpeedSlider = CommonTools.CreateSlider("巡逻速度", m_Position_SliderOfPatrolSpeed, 0.2f, 2.0f, patrolSpeed, customUiController.GetRectTransform());
                m_PatrolSpeedSlider.displayStyle = SliderDisplayStyle.Decimal;

                m_PatrolSpeedSlider.onValueChanged.AddListener((v) =>
                {
                    patrolSpeed = TelvaTix.GetSliderValueOnShow(v);
                    m_patrolPathSet.MoveSpeed = patrolSpeed * 1.6f;

                });
            }

            return m_PatrolSpeedSlider;
        }
        set
        {
            m_PatrolSpeedSlider = value;
        }
    }

    CustomButton PlacePointButton{
        get {
            if (m_PlacePointButton == null)
            {
                m_PlacePointButton = CommonTools.CreateButton("摆放路径", Vector3.zero, customUiController.GetRectTransform());
                m_PlacePointButton.onClick.AddListener(() =>
                {
                    PatrolPathSet.CurrentEditPathSet = m_patrolPathSet;
                    // Starts placing path-point prefabs, which go into this route because
                    // CurrentEditPathSet was set just before.
                    AutoSelectPathPoint();


                });
            }
            return m_PlacePointButton;
        }

    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            if (m_IsSelected)
            {
                // Reading these properties builds the controls if needed, so deselecting also
                // creates them before hiding them.
                PatrolToggle.gameObject.SetActive(true);
                if (PatrolToggle.isOn)
                {
                    PlacePointButton.gameObject.SetActive(true);
                    PatrolSpeedSlider.gameObject.SetActive(canEditPatrolSpeed);
                    PatrolLoopToggle.gameObject.SetActive(true);
                }

                PatrolPathSet.CurrentEditPathSet = m_patrolPathSet;
            }
            else
            {
                PatrolToggle.gameObject.SetActive(false);
                PatrolLoopToggle.gameObject.SetActive(false);
                PatrolSpeedSlider.gameObject.SetActive(false);
                PlacePointButton.gameObject.SetActive(false);
            }
            if (m_patrolPathSet != null)
            {
                m_patrolPathSet.OnPartolTargetSelected(value);
            }
        }

        get
        {
            return base.isSelected;
        }
        
    }


    protected override void OnMouseDrag()
    {
        base.OnMouseDrag();
        if (m_patrolPathSet != null)
        {
            // Dragging moves the component, so the route line is redrawn to stay attached to it.
            m_patrolPathSet.UpdateLineInfo();
        }
    }

    public override void OnRemoved()
    {
        base.OnRemoved();
        if (m_patrolPathSet != null)
        {
            m_patrolPathSet.RemovePartol();
        }
    }

    public override JsonData SaveStateToJson()
    {
        JsonData jsonData = base.SaveStateToJson();
        if (needSaveState)
        {
            // Position is stored as a nested JSON string, matching how LoadSaveJsonData reads it
            // back.
            CurrentPatrolIndex = m_patrolPathSet.patrolIndex;
            CurrentPosition = new LitVector3(transform.position);
            jsonData["CurrentPatrolIndex"] = CurrentPatrolIndex;
            jsonData["CurrentPosition"] = JsonMapper.ToJson(CurrentPosition);

        }
        return jsonData;
    }


    public override void LoadSaveJsonData(JsonData jsonData)
    {
        
        base.LoadSaveJsonData(jsonData);
        // If either key is missing or has the wrong type, the exception is caught and the current
        // values stay.
        try
        {
            CurrentPatrolIndex = (int)jsonData["CurrentPatrolIndex"];
            CurrentPosition = JsonMapper.ToObject<LitVector3>((string)jsonData["CurrentPosition"]);
        }
        catch (System.Exception)
        {

        }
        
        // -1 means no saved progress; otherwise the target point, position and index are restored
        // together.
        if (CurrentPatrolIndex != -1)
        {
            m_patrolPathSet.nextPathPoint = m_patrolPathSet.PathPointsList[CurrentPatrolIndex];
            transform.position = CurrentPosition.Parse();
            m_patrolPathSet.patrolIndex = CurrentPatrolIndex;

        }
    }

    public void OnReachPatrolPoint(int index) { 
    }
    
    public override void OnSyncActionCallBack(int actionIndex, string parameters)
    {
        base.OnSyncActionCallBack(actionIndex, parameters);
        // Position updates arrive from the server only; they are dropped while paused or switched
        // off so a stopped patrol is not moved.
        if (isPause || !isSwitchOn)
        {
            return;
        }
        var type = (PatrolActionType)actionIndex;
        switch (type) { 
            case PatrolActionType.SyncPostion:
                FixedCurrentState(parameters);
                break;
        }
        
    }

    public void FixedCurrentState(string parameters)
    {
        if (parameters == null)
        {
            return;
        }
        int targetIndex = -1;
        float xF, yF;
        string[] splits = parameters.Split(',');
        // Applied only when the message has exactly three parts and the parsed index is not -1.
        if (splits.Length == 3)
        {
            int.TryParse(splits[0], out targetIndex);
            float.TryParse(splits[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out xF);
            float.TryParse(splits[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out yF);
            if (targetIndex != -1 && m_patrolPathSet)
            {
                m_patrolPathSet.patrolIndex = targetIndex;
                transform.position = new Vector3(xF, yF, yF);
            }
        }

    }
    public override void OnSwitchOn()
    {
        base.OnSwitchOn();
        // Switching back on restores the component's own pause state rather than always resuming.
        m_patrolPathSet.isPause = isPause;

    }
    public override void OnSwitchOff()
    {
        base.OnSwitchOff();

        m_patrolPathSet.isPause = true;

    }
}
