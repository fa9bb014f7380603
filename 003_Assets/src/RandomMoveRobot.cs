/*
 * Moves a robot in random steps inside a square area around the spot it held when Run was called,
 * and draws that area as a yellow outline for editing. Run fixes the area, the step timing and the
 * start point, then calls Move on a repeating timer. Move picks a target with GetNextMovePoint and
 * tweens to it through MoveToPosition. In multiplayer only the active server picks targets; it
 * sends each one as an "x,y" string, and receivers parse it in OnSyncActionCallBack to play the
 * same tween. Stop cancels the timer and the tween and puts the outline back under the robot.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Globalization;

using Random = UnityEngine.Random;
public class RandomMoveRobot : ComponentBase
{
    [SerializeField]
    LineRenderer m_LineRenderer;

    /// <summary>
    /// Lower limit for moveableRange, applied when loading JSON and used as the range slider's
    /// minimum.
    /// </summary>
    const int k_Min_MoveableRange = 3;
    int m_MoveableRange = k_Min_MoveableRange;

    public int moveableRange
    {
        get
        {
            return m_MoveableRange;
        }
        // Keeps width and height equal to the range and redraws the outline; a range of 3 draws a
        // 1.92 by 1.92 square (3 × 0.64).
        set
        {
            m_MoveableRange = value;
            moveableWidth = moveableHeight = m_MoveableRange;
            UnityExtendAPI.DrawRect(m_LineRenderer, Vector2.zero, new Vector2(moveableRange, moveableRange)*0.64f, Color.yellow, 0.05f);
        }
    }

    /// <summary>
    /// Every chosen target must fall inside this area; it is fixed once per Run from the current
    /// position and from width and height.
    /// </summary>
    Bounds m_MoveableBounds;

    /// <summary>
    /// Latest target point; each step starts from here, not from the tweened transform position.
    /// </summary>
    Vector2 m_CurrentPos;

    public float moveableWidth = 3f;
    public float moveableHeight = 3f;

    public float moveLength = 1f;
    public float moveInterval = 1.5f;
    float m_MoveDuration;

    NetComponent m_NetComponent;

    int m_Type;
    public int type
    {
        get { return m_Type; }
        set
        {
            m_Type = value;

            animator.SetInteger("Type", m_Type);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        moveableRange = k_Min_MoveableRange;
        m_NetComponent = GetComponent<NetComponent>();
    }

    public override void Run()
    {
        base.Run();

        // Placing the outline under the helper layer keeps it from following the robot while it
        // tweens, and it is hidden during play.
        m_LineRenderer.transform.SetParent(MapCreater.instance.helperLayer);
        m_LineRenderer.enabled = false;

        // Each step's tween lasts 0.3 / 0.45, about 0.667 seconds.
        m_MoveDuration = 0.3f / 0.45f;

        // Type 3 gets a random pause between 0.5 and 1.5 seconds; types 0, 1 and 2 get 0.5, 1.0
        // and 1.5 seconds.
        if( type == 3)
        {
            moveInterval = Random.Range(0.5f, 1.5f);
        }
        else
        {
            moveInterval = 0.5f* (type + 1);
        }

        m_MoveableBounds = new Bounds((Vector2)this.transform.position, new Vector2(moveableWidth, moveableHeight) * 0.64f);

        m_CurrentPos = this.transform.position;
        // The period is tween time plus pause, so each tween ends before the next step begins;
        // with type 1 a step starts about every 1.667 seconds. The zero delay makes the first step
        // immediate.
        InvokeRepeating("Move", 0, m_MoveDuration + moveInterval);
    }

    public override void Stop()
    {
        m_LineRenderer.transform.SetParent(transform);
        m_LineRenderer.transform.localPosition = Vector3.zero;

        // The outline shows again only while a map is being edited and is not running.
        if( GameConfig.gameMode == GameMode.MapEditing && MapCreater.instance.isRun != true)
        {
            m_LineRenderer.enabled = true;
        }

        base.Stop();

        // Reset clears the repeating Move, the running tween and the animator direction.
        Reset();
    }

    void Move()
    {
        if (!CheckCanMove())
            return;

        // In multiplayer a client never picks targets itself; it moves only when the server's
        // SyncPosition message arrives.
        if(GameConfig.gameMode == GameMode.MultiPlaying)
        {
            if(NetworkServer.active)
            {
                m_CurrentPos = GetNextMovePoint();
                MoveToPosition(m_CurrentPos);
                // Invariant culture keeps the decimal separator a period, so the receiver's parse
                // reads the same numbers in any locale.
                m_NetComponent.DoActionSync((int)RandomMoveRobotActionType.SyncPosition, $"{m_CurrentPos.x.ToString(CultureInfo.InvariantCulture)},{m_CurrentPos.y.ToString(CultureInfo.InvariantCulture)}");
            }
        }
        else
        {
            m_CurrentPos = GetNextMovePoint();
            MoveToPosition(m_CurrentPos);
        }
        
    }

    public override void OnSyncActionCallBack(int actionType, string parameters)
    {
        base.OnSyncActionCallBack(actionType, parameters);

        // Messages that arrive while the robot is paused or switched off are dropped, so the robot
        // stays where it is.
        if (isPause || !isSwitchOn)
            return;

        switch( (RandomMoveRobotActionType)actionType)
        {
            case RandomMoveRobotActionType.SyncPosition:
                string[] tempArr = parameters.Split(',');
                // A string that does not split into exactly two parts is ignored.
                if(tempArr.Length == 2)
                {
                    m_CurrentPos = new Vector2(float.Parse(tempArr[0], CultureInfo.InvariantCulture), float.Parse(tempArr[1], CultureInfo.InvariantCulture));
                    MoveToPosition(m_CurrentPos);
                }
                break;
        }
    }

    void MoveToPosition(Vector2 pos)
    {
        // The animator's X and Y get the unit vector toward the target to choose the facing; a
        // target equal to the current position gives zero.
        var direction = (pos - (Vector2)transform.position).normalized;

        animator.SetFloat("X", direction.x);
        animator.SetFloat("Y", direction.y);

        // z is set to the target's y, so depth changes along with height.
        transform.DOMove(new Vector3( pos.x,pos.y,pos.y), m_MoveDuration);
    }

    void Reset()
    {
        CancelInvoke("Move");
        transform.DOKill();

        animator.SetFloat("X", 0);
        animator.SetFloat("Y", 0);
    }

    Vector2 GetNextMovePoint()
    {
        Vector2 direction = GetRandomDirection();

        // Step length is moveLength × 0.64, which is 0.64 units at the default length of 1.
        Vector2 target = m_CurrentPos + direction * moveLength * 0.64f;

        if (m_MoveableBounds.Contains(target))
            return target;

        // A target outside the bounds is discarded, and a new random direction is tried until one
        // lands inside.
        return GetNextMovePoint();
    }

    Vector2 GetRandomDirection()
    {
        // Each component is drawn from -1 to 1 and the vector is normalized, which gives a unit
        // direction.
        return new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
    }

    bool CheckCanMove()
    {
        return isRun && !isPause && isSwitchOn;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        type = (int)jsonData["type"];

        // Assigning before the clamp runs the setter and redraws the outline; a stored value below
        // 3 is raised to 3 and drawn again.
        moveableRange = (int)jsonData["moveableRange"];

        if (moveableRange < k_Min_MoveableRange)
        {
            moveableRange = k_Min_MoveableRange;
        }

    }

    public override JsonData WriteToJsonData()
    {
        var jsonData = base.WriteToJsonData();

        jsonData["type"] = type;

        jsonData["moveableRange"] = moveableRange;

        return jsonData;
    }

    #region Editor

    CustomSlider m_TypeSlider;
    CustomSlider typeSlider
    {
        get
        {
            if (m_TypeSlider == null)
            {
                // Built on first access under the custom UI panel; the type slider runs from 0 to
                // 3 in whole numbers.
                m_TypeSlider = CommonTools.CreateSlider("类型", new Vector3(0, -50, 0), 0, 3, type, customUiController.GetRectTransform());
                m_TypeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_TypeSlider.wholeNumbers = true;
                m_TypeSlider.onValueChanged.AddListener(v =>
                {
                    this.type = (int)v.GetSliderValueOnShow();
                });
            }

            return m_TypeSlider;
        }
    }

    CustomSlider m_MoveableRangeSlider;
    CustomSlider moveableRangeSlider
    {
        get
        {
            if (m_MoveableRangeSlider == null)
            {
                // The range slider runs from the minimum of 3 up to 10 in whole numbers.
                m_MoveableRangeSlider = CommonTools.CreateSlider("移动范围", new Vector3(0, -50, 0), k_Min_MoveableRange, 10f, moveableRange, customUiController.GetRectTransform());
                m_MoveableRangeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_MoveableRangeSlider.wholeNumbers = true;
                m_MoveableRangeSlider.onValueChanged.AddListener(v =>
                {
                    this.moveableRange = (int)v.GetSliderValueOnShow();
                });
            }

            return m_MoveableRangeSlider;
        }
    }


    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            // Reading the slider properties here creates them the first time the robot is selected
            // or deselected.
            typeSlider.gameObject.SetActive(m_IsSelected);
            moveableRangeSlider.gameObject.SetActive(m_IsSelected);
        }
    }
    #endregion
}
