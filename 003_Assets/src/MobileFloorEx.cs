/*
 * Carries players like a plain moving floor and also mounts a child component chosen by
 * targetComponentType (0 to 3): a cannon robot, laser turret, rotating laser robot or trigger
 * wall. CreateTargetComponent destroys any current child, loads the matching prefab from
 * Resources, instantiates it under this transform and places it with FixedTargetComponentPos.
 * Facing direction and pause state set on the floor are forwarded to the child. Run starts the
 * child 0.1 s after the floor, and Stop stops it at once. The child is built when its type is
 * loaded from JSON, when the dropdown changes during map editing, or when the floor is placed
 * during map editing.
 */
using UnityEngine;

using LitJson;

using System.Collections.Generic;

using UnityEngine.UI;

public class MobileFloorEx : PatrolComponentBase
{
    [SerializeField]
    private CollisionChecker2D m_CC2D;

    /// <summary>
    /// The mounted child. It stays null until CreateTargetComponent loads and instantiates a
    /// prefab.
    /// </summary>
    private ComponentBase m_TargetComponent;
    /// <summary>
    /// Used as the dropdown index and the saved JSON value: 0 CannonRobot, 1 NewLaserTurret, 2
    /// RotateLaserRobot, 3 TriggerWall.
    /// </summary>
    public int targetComponentType = 0;

    private PlayerAction m_TempPlayer;

    private Dictionary<PlayerAction, Coroutine> m_LeaveFloorCoroutines = new Dictionary<PlayerAction, Coroutine>();

    CustomSlider m_StayTimeSlider;

    Dropdown m_ComponentTypeDropdown;

    protected override void Awake()
    {
        base.Awake();

        patrolSpeed = 0.5f;

        m_CC2D.TriggerEnter2D += m_CC2D_TriggerEnter2D;
        m_CC2D.TriggerExit2D += m_CC2D_TriggerExit2D;
    }

    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;
            // The base setter runs first, so m_FacingDirection already holds the new value when it
            // is copied to the child.
            if (m_TargetComponent != null)
            {
                m_TargetComponent.facingDirection = m_FacingDirection;
            }
        }
        get
        {
            return base.facingDirection;
        }
    }

    private void m_CC2D_TriggerEnter2D(Collider2D sender)
    {
        if (sender.name == "Head")
        {
            PlayerAction playerAction = sender.GetComponentInParent<PlayerAction>();
            if (playerAction == null)
            {
                return;
            }
            Coroutine pendingLeave;
            // A re-entry within the 0.02 s release delay cancels the pending release for that
            // player.
            if (m_LeaveFloorCoroutines.TryGetValue(playerAction, out pendingLeave))
            {
                StopCoroutine(pendingLeave);
                m_LeaveFloorCoroutines.Remove(playerAction);
            }
            playerAction.effectedByTerrain = false;
            playerAction.CancelInvoke("AbyssDetect");
            playerAction.transform.SetParent(transform);
            playerAction.transform.position = new Vector3(playerAction.transform.position.x, playerAction.transform.position.y, 1f);
            playerAction.wheelController.SetTrailActive(false);
            if (!playerAction.isAlreadyOnMobileFloor)
            {
                playerAction.Stop();
            }
        }
    }

    private void m_CC2D_TriggerExit2D(Collider2D sender)
    {
        if (sender.name == "Head")
        {
            PlayerAction leavingPlayer = sender.GetComponentInParent<PlayerAction>();

            Coroutine pendingLeave;
            if (m_LeaveFloorCoroutines.TryGetValue(leavingPlayer, out pendingLeave))
            {
                StopCoroutine(pendingLeave);
            }
            // Each exit restarts a 0.02 s timer for this player. Only when the timer completes is
            // the player stored in m_TempPlayer and released by OnLeaveFloor.
            m_LeaveFloorCoroutines[leavingPlayer] = StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.02f, () =>
            {
                m_LeaveFloorCoroutines.Remove(leavingPlayer);
                m_TempPlayer = leavingPlayer;
                OnLeaveFloor();
            }));
        }
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        stayTimePerPoint = (float)((double)jsonData["stayTime"]);

        // stayTime is required, but targetComponentType is optional. Data without it keeps the
        // current type and builds no child here.
        if (jsonData.Contains("targetComponentType"))
        {
            targetComponentType = (int)jsonData["targetComponentType"];
            CreateTargetComponent();
        }
    }

    public override JsonData WriteToJsonData()
    {
        JsonData jsonData = base.WriteToJsonData();

        jsonData["stayTime"] = (double)stayTimePerPoint;
        // The type is always written, so loading this data back through ConfigWithJsonData
        // rebuilds the child.
        jsonData["targetComponentType"] = targetComponentType;

        return jsonData;
    }

    public override void Run()
    {
        base.Run();

        m_CC2D.targetCollider2D.enabled = true;
        if (m_TargetComponent != null)
        {
            // The child is started 0.1 s after the floor, and then FixedTargetComponentPos resets
            // its parent and local position.
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.1f, () =>
              {
                  m_TargetComponent.Run();
                  FixedTargetComponentPos();
              }));
        }
    }

    public override void Stop()
    {
        base.Stop();
        // The trigger collider and the child are both stopped immediately, without the delay Run
        // uses.
        m_CC2D.targetCollider2D.enabled = false;
        if (m_TargetComponent != null)
        {
            m_TargetComponent.Stop();
        }
    }

    void OnLeaveFloor()
    {
        // This step is skipped for a player still flagged as on a mobile floor, which stays
        // parented and unaffected by terrain.
        if (m_TempPlayer.isAlreadyOnMobileFloor)
        {
            return;
        }
        m_TempPlayer.effectedByTerrain = true;
        m_TempPlayer.transform.SetParent(null);
        m_TempPlayer.transform.position = new Vector3(m_TempPlayer.transform.position.x, m_TempPlayer.transform.position.y, 0f);
        m_TempPlayer.wheelController.enabled = true;
        m_TempPlayer.wheelController.SetTrailActive(true);
    }

    CustomSlider stayTimeSlider
    {
        get
        {
            if (m_StayTimeSlider == null)
            {
                m_StayTimeSlider = CommonTools.CreateSlider("停留时间", m_Position_SliderOfPatrolSpeed,
                    0f, 10f, stayTimePerPoint, customUiController.GetRectTransform());
                m_StayTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_StayTimeSlider.onValueChanged.AddListener((float v) =>
                {
                    stayTimePerPoint = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_StayTimeSlider;
        }
    }

    Dropdown componentTypeDropdown
    {
        get
        {
            if (m_ComponentTypeDropdown == null)
            {
                // The dropdown is built on first access, with the current type preselected.
                // Outside map editing, a change only updates targetComponentType and builds no
                // child.
                m_ComponentTypeDropdown = CommonTools.CreateDropdown("组件种类", 
                    new Vector2(100, -150), 
                    new List<string>() { "炮弹", "镭射", "旋转激光", "门" },
                    targetComponentType, 
                    customUiController.GetRectTransform());
                m_ComponentTypeDropdown.onValueChanged.AddListener((int index) =>
                {
                    targetComponentType = index;
                    if (GameConfig.gameMode == GameMode.MapEditing)
                    {
                        CreateTargetComponent();
                    }
                });
            }
            return m_ComponentTypeDropdown;
        }
    }

    public void CreateTargetComponent()
    {
        if (m_TargetComponent != null)
        {
            // Any existing child is destroyed before a new one is made, so repeated calls do not
            // stack children.
            Destroy(m_TargetComponent.gameObject);
        }
        string componentName = string.Empty;
        switch (targetComponentType)
        {
            case 0:
                componentName = "CannonRobot";
                break;
            case 1:
                componentName = "NewLaserTurret";
                break;
            case 2:
                componentName = "RotateLaserRobot";
                break;
            case 3:
                componentName = "TriggerWall";
                break;
        }
        GameObject componentPrefab = Resources.Load("Prefabs/Components/" + componentName) as GameObject;
        if (componentPrefab != null)
        {
            // The loaded prefab is instantiated as a child of this floor, and its ComponentBase
            // becomes the target.
            m_TargetComponent = (Instantiate(componentPrefab, transform) as GameObject).GetComponent<ComponentBase>();
        }
        if (m_TargetComponent != null)
        {
            // The new child takes the floor's current facing, so a rebuilt component keeps the
            // same orientation.
            m_TargetComponent.facingDirection = facingDirection;
        }
        FixedTargetComponentPos();
    }

    void FixedTargetComponentPos()
    {
        // Each child sits at local (0, 0, -1), except the trigger wall (type 3), which is raised
        // to (0, 0.15, -1).
        Vector3 localPosition = new Vector3(0, 0, -1f);
        if (targetComponentType == 3)
        {
            localPosition = new Vector3(0, 0.15f, -1f);
        }
        // The child is reparented here as well, so the local position is measured from this floor.
        m_TargetComponent.transform.parent = transform;
        m_TargetComponent.transform.localPosition = localPosition;
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            stayTimeSlider.gameObject.SetActive(value);
            // The dropdown's parent object is toggled, so the whole dropdown block shows or hides
            // with selection.
            componentTypeDropdown.transform.parent.gameObject.SetActive(value);
        }
    }

    public override void OnPlaced()
    {
        base.OnPlaced();

        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            CreateTargetComponent();
        }
    }

    public override bool isPause
    {
        set
        {
            // The base setter stores m_IsPause first, and that same value is then copied to the
            // child.
            base.isPause = value;
            if (m_TargetComponent != null)
            {
                m_TargetComponent.isPause = m_IsPause;
            }
        }
        get
        {
            return base.isPause;
        }
    }
}
