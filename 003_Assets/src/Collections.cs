/*
 * A placeable collectible for a map editor. Entering a child trigger range
 * ("Helper_WatchCollider") plays a find sound, shows a timed talk line taken from the linked
 * CollectionModel and sets triggerFlag. Entering the serialized m_CC2D trigger then collects the
 * item, but only once triggerFlag is set. Run and Stop switch the object between play and editing
 * states and reset the flag, the animator and the found state. The watch radius and collection ID
 * are saved to JSON, and while the object is selected they can be edited through a slider and an
 * input field created on demand.
 */
using UnityEngine;

using UnityEngine.UI;
using LitJson;
using DG.Tweening;


public class Collections : ComponentBase
{
    /// <summary>
    /// Looked up whenever CollectionID changes and may be null when no model matches. The watch
    /// trigger then does nothing.
    /// </summary>
    private CollectionModel collectionModel;
    /// <summary>
    /// Set when the player enters the watch range and cleared on pickup and in Run, so the find
    /// text plays once and pickup is only allowed after it.
    /// </summary>
    private bool triggerFlag;
    
    /// <summary>
    /// Assumes uniform scaling: only the x scale is read, and the setter writes the same value to
    /// all three axes.
    /// </summary>
    public float Size
    {
        get { return transform.localScale.x; }
        set { transform.localScale = new Vector3(value, value, value); }
    }

    private int m_CollectionID = -1;
    public int CollectionID
    {
        get { return m_CollectionID; }
        set
        {
            // Skipping an unchanged ID also skips the CollectionManager lookup.
            if (m_CollectionID == value)
            {
                return;
            }
            m_CollectionID = value;
            collectionModel = CollectionManager.instance.FindCollectionModelById(m_CollectionID);
        }
    }
    /// <summary>
    /// 触发范围，以罗密欧大小为单位
    /// </summary>
    public float m_WatchRange
    {
        get
        {
            return watchCollider.radius;
        }
        set
        {
            watchCollider.radius = value;

            // In map editing, the yellow circle is redrawn at the scaled radius on every change.
            if (GameConfig.gameMode == GameMode.MapEditing)
            {//如果是摆放模式，那么则显示触发范围
                UnityExtendAPI.DrawCircle(watchLineRenderer, Vector3.zero, GetRealWatchRange(), Color.yellow,0.05f,180);
            }
        }
    }
    /// <summary>
    /// 得到真实的触发范围，以游戏空格为单位
    /// </summary>
    /// <returns></returns>
    public float GetRealWatchRange()
    {
        // Converts the collider radius to game units through the object scale; for example, radius
        // 3 at scale 0.5 gives 1.5.
        return watchCollider.radius*Size;
    }
    private CircleCollider2D m_WatchCollider;
    public CircleCollider2D watchCollider
    {
        get
        {
            // The child is found and the trigger handler is subscribed only on the first access.
            // Because the collider is cached afterwards, the handler is attached once.
            if (m_WatchCollider == null)
            {
                Transform tran = transform.Find("Helper_WatchCollider");
                CollisionChecker2D checker = tran.GetComponent<CollisionChecker2D>();
                checker.TriggerEnter2D += WatchColliderOnTriggerEnter2D;
                m_WatchCollider = tran.GetComponent<CircleCollider2D>();
            }
            return m_WatchCollider;
        }
    }

    private bool CheckColliderCondition(Collider2D other)
    {
        if (other.tag.Equals("Player"))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 触发事件
    /// 
    /// 这里的触发是用于播放文本
    /// 
    /// </summary>
    /// <param name="other"></param>
    private void WatchColliderOnTriggerEnter2D(Collider2D other)
    {
        if (collectionModel == null)
        {//如果收集品不存在就退出
            return;
        }
        if (triggerFlag)
        {//已经触发过了
            return;
        }
        if (!CheckColliderCondition(other))
        {//碰撞的不是玩家
            return;
        }
        AudioManager.instance.Play2DSE(SE.find);
        TalkAction action = new TalkAction()
        {
            ActionLastTime =2,
            TalkModel = new TalkModel()
            {
                HeadPortraitPosition = TalkerHeadPortraitPosition.Left,
                ID       = -1,
                NextTalkId = -1,
                TalkerID = collectionModel.correlationCarID,
                TalkLastTime =2,
                TalkKey = collectionModel.showWordKey
            }
        };
        ActionGroupController.instance.PlayerTempTalkAction(action);
        triggerFlag = true;
        animator.SetTrigger("Birth");
    }
    /// <summary>
    /// 一个辅助方法用于绘制显示 搜寻范围的圈圈
    /// </summary>
    private LineRenderer m_WatchLineRenderer;
    private LineRenderer watchLineRenderer
    {
        get
        {
            if (m_WatchLineRenderer == null)
            {
                m_WatchLineRenderer = watchCollider.gameObject.GetComponent<LineRenderer>();
                // Local space makes the range circle follow the child collider when the object
                // moves.
                m_WatchLineRenderer.useWorldSpace = false;
            }
            return m_WatchLineRenderer;
        }
    }

    public override void Run()
    {
        base.Run();

        spriteRenderer.enabled = false;
        watchCollider.enabled = true;
        watchLineRenderer.enabled = false;
        
        // An item already found in an earlier play session is hidden for the whole run.
        if (collectionModel != null &&collectionModel.CollectionState != CollectionState.NotFind)
        {
            base.gameObject.SetActive(false);
        }

        // Reset here so every run starts with the find text not yet shown.
        triggerFlag = false;
        animator.enabled = true;
    }

    public override void Stop()
    {
        base.Stop();

        spriteRenderer.enabled = true;
        watchCollider.enabled = false;
        // The range circle is shown only while editing and while the map is not running.
        if (GameConfig.gameMode == GameMode.MapEditing && !MapCreater.instance.isRun)
        {
            watchLineRenderer.enabled = true;
        }
        if (GameConfig.gameMode == GameMode.MapEditing && collectionModel != null)
        {
            // Leaving play in editing mode marks the item as unfound again, so the next test run
            // shows it.
            collectionModel.CollectionState = CollectionState.NotFind;
        }
        // Undoes the deactivation done by Run or by pickup.
        base.gameObject.SetActive(true);
        isInteractiveable = true;

        animator.SetBool("Birth", false);
        animator.SetBool("Death", false);
        // The Birth and Death flags are cleared and Reset is fired before the animator is
        // disabled, so the next Run starts from the initial state.
        animator.SetTrigger("Reset");
        animator.enabled = false;
    }

    public override JsonData WriteToJsonData()
    {
        JsonData jsonData = base.WriteToJsonData();
        jsonData["WatchRange"] = m_WatchCollider.radius;
        jsonData["CollectionID"] = CollectionID;
        return jsonData;
    }


    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // LitJson holds this number as a double, so it is unboxed as double and then narrowed. The
        // m_WatchRange setter is used so that the editor circle is redrawn too.
        m_WatchRange = (float)(double)jsonData["WatchRange"];
        CollectionID =(int) jsonData["CollectionID"];
    }
    private CustomSlider mWatchRangeSlider;
    private CustomSlider watchRangeSlider
    {
        get
        {
            if (mWatchRangeSlider == null)
            {
                // The slider is built on first access with a range of 2 to 8 and starts at the
                // current collider radius.
                mWatchRangeSlider = CommonTools.CreateSlider("触发半径", new Vector3(0, -150, 0), 2, 8, watchCollider.radius, customUiController.GetRectTransform());
                mWatchRangeSlider.displayStyle = SliderDisplayStyle.Decimal;
                mWatchRangeSlider.onValueChanged.AddListener((float v) =>
                {
                    m_WatchRange = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return mWatchRangeSlider;
        }
    }
    private InputField mCollectionIdInput;
    private InputField collectionInput
    {
        get
        {
            if (mCollectionIdInput == null)
            {
                mCollectionIdInput = CommonTools.CreateInputField("收集品ID", Vector3.zero, customUiController.GetRectTransform());
                mCollectionIdInput.contentType = InputField.ContentType.IntegerNumber;
                mCollectionIdInput.onEndEdit.AddListener((string str) =>
                {
                    try
                    {
                        // Text that does not parse falls back to -1, which has no model and so
                        // turns off the find trigger.
                        CollectionID = int.Parse(str);
                    }
                    catch (System.Exception e)
                    {
                        print(e);
                        CollectionID = -1;
                    }
                });
            }
            // Refreshed on every access, so the field reflects an ID loaded from JSON when the
            // object is selected again.
            if (CollectionID != -1)
            {
                mCollectionIdInput.text = CollectionID.ToString();
            }
            return mCollectionIdInput;
        }
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            // The first selection creates both editor controls through their getters.
            watchRangeSlider.gameObject.SetActive(value);
            collectionInput.gameObject.SetActive(value);
        }
    }
    [SerializeField]
    private CollisionChecker2D m_CC2D;
    protected override void Awake()
    {
        base.Awake();
        m_CC2D.TriggerEnter2D += m_CC2D_TriggerEnter2D;
    }

    private void m_CC2D_TriggerEnter2D(Collider2D sender)
    {
        if (sender.CompareTag("Player"))
        {
            PlayerPicker picker = sender.GetComponent<PlayerPicker>();
            // Pickup needs the watch trigger to have fired first. The flag is cleared inside
            // OnPlayerInteractiveWork, so entering again does not collect the item twice.
            if (triggerFlag && picker != null)
            {
                OnPlayerInteractiveWork(picker);
            }
        }
    }

    public override void OnPlaced()
    {
        base.OnPlaced();
        // Assigning the value to itself reruns the setter, which draws the range circle for a
        // newly placed object.
        m_WatchRange = m_WatchRange;
    }

    public override void OnPlayerInteractiveWork(PlayerPicker picker)
    {
        base.OnPlayerInteractiveWork(picker);
        triggerFlag = false;

        AudioManager.instance.Play2DSE(SE.getnewitem);
        spriteRenderer.enabled = true;

        animator.SetTrigger("Death");
        isInteractiveable = false;

        // Hides the object one second after pickup, once the Death animation has had time to play.
        // The isRun check leaves it visible if play has stopped within that second.
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(1, () =>
        {
            if (isRun)
            {
                base.gameObject.SetActive(false);
            }
        }));
        picker.GetInteractiveTarget();
        // A null model ends the method before any HUD text appears; the sound, animation and
        // hiding still go ahead.
        CollectionModel model = CollectionManager.instance.PlayerGetCollection(CollectionID);
        if (model == null)
        {
            return;
        }
        // The first localized part is used as a prefix to the collection name in floating yellow
        // text above the player.
        string[] tmps = CommonTools.GetL10NParts(L10NManager.instance["story_gameinfo_6"]);
        if (tmps.Length>0)
        {
            HUDManager.instance.HudText.NewText(tmps[0] + model.collectionName, picker.transform, Color.yellow, 50, 25, 30, 2.2f, bl_Guidance.Up);
        }
    }
}
