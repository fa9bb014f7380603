/*
 * Moving patrol platform that carries players. When a child collider named "Head" enters its
 * CollisionChecker2D trigger, the player is reparented under this floor, pushed to z 1, freed from
 * terrain effects and has its wheel trail hidden. On trigger exit the release waits 0.02 s per
 * player, so a quick exit and re-enter cancels it. When the wait ends, OnLeaveFloor restores the
 * parent, z 0, terrain effects and the trail. Stay time per patrol point goes to and from JSON and
 * is edited through a slider built on first use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using LitJson;


public class MobileFloor : PatrolComponentBase
{
    [SerializeField]
    private CollisionChecker2D m_CC2D;

    private PlayerAction m_TempPlayer;

    /// <summary>
    /// Holds one pending release coroutine per player. An entry exists only between a trigger exit
    /// and either the delayed release or a re-entry that cancels it.
    /// </summary>
    private Dictionary<PlayerAction, Coroutine> m_LeaveRoutines = new Dictionary<PlayerAction, Coroutine>();

    CustomSlider m_StayTimeSlider;

    protected override void Awake()
    {
        base.Awake();

        patrolSpeed = 0.5f;

        m_CC2D.TriggerEnter2D += m_CC2D_TriggerEnter2D;
        m_CC2D.TriggerExit2D += m_CC2D_TriggerExit2D;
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
            // A re-entry inside the 0.02 s window stops the pending release, so the player is not
            // detached while still on the floor.
            if (m_LeaveRoutines.TryGetValue(playerAction, out pendingLeave))
            {
                StopCoroutine(pendingLeave);
                m_LeaveRoutines.Remove(playerAction);
            }
            playerAction.effectedByTerrain = false;
            playerAction.CancelInvoke("AbyssDetect");
            playerAction.transform.SetParent(transform);
            playerAction.transform.position = new Vector3(playerAction.transform.position.x, playerAction.transform.position.y, 1f);
            playerAction.wheelController.SetTrailActive(false);
            // Stop is called only for a player not already flagged as on a mobile floor.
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
            if (m_LeaveRoutines.TryGetValue(leavingPlayer, out pendingLeave))
            {
                StopCoroutine(pendingLeave);
            }
            // Restarting the delay on repeated exits keeps at most one release per player.
            // m_TempPlayer is set just before OnLeaveFloor because that method reads the player
            // from the field.
            m_LeaveRoutines[leavingPlayer] = StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.02f, () =>
            {
                m_LeaveRoutines.Remove(leavingPlayer);
                m_TempPlayer = leavingPlayer;
                OnLeaveFloor();
            }));
        }
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        // The "stayTime" key is required: it is read and cast to double without a presence check.
        stayTimePerPoint = (float)((double)jsonData["stayTime"]);
    }

    public override JsonData WriteToJsonData()
    {
        JsonData jsonData = base.WriteToJsonData();

        jsonData["stayTime"] = (double)stayTimePerPoint;

        return jsonData;
    }

    public override void Run()
    {
        base.Run();

        m_CC2D.targetCollider2D.enabled = true;
    }

    void AddComplete()
    {

    }

    public override void Stop()
    {
        base.Stop();
    }

    void OnLeaveFloor()
    {
        // A player still flagged as on a mobile floor keeps its parent and settings.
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
                // The slider is created on first access under the custom UI, with range 0 to 10,
                // starting at the current stay time. Later changes write back to stayTimePerPoint.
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

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            stayTimeSlider.gameObject.SetActive(value);
        }
    }

    public override void OnSwitchOn()
    {
        // The isSwitchOn guard makes a repeated switch-on a no-op. Only the server syncs the
        // position after a change.
        if (!isSwitchOn)
        {
            base.OnSwitchOn();
            if (NetworkServer.active)
            {
                SyncPosition();
            }
        }
    }

    public override void OnSwitchOff()
    {
        if (isSwitchOn)
        {
            base.OnSwitchOff();
            if (NetworkServer.active)
            {
                SyncPosition();
            }
        }
    }
}
