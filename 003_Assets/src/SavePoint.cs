/*
 * A checkpoint that becomes current when the local player's character touches its trigger area. In
 * story mode it also unlocks its level entry, captures a thumbnail, saves the game, and ignores
 * further saves until a cooldown ends. Run ties each save point to a level item by its position
 * among placed save points. The facingDirection override moves the trigger area to the matching
 * side. The static current property turns off the IsActive flag on the previous current save
 * point.
 */
using System.Collections.Generic;
using UnityEngine;

public class SavePoint : ComponentBase
{
    private LevelItem m_LevelItem;


    /// <summary>
    /// Rebuilt on every access from the placed components, in placement order. Without a MapCreater
    /// instance, the previous content is returned. The same static list is reused, so a held
    /// reference changes on the next access.
    /// </summary>
    public static List<SavePoint> allSavePoints
    {
        get
        {
            if (MapCreater.instance != null)
            {
                m_AllSavePoints.Clear();
                var count = MapCreater.instance.allPlacedComponents.Count;
                for (int i = 0; i < count; i++)
                {
                    if (MapCreater.instance.allPlacedComponents[i] is SavePoint)
                    {
                        var savePoint = MapCreater.instance.allPlacedComponents[i] as SavePoint;

                        m_AllSavePoints.Add(savePoint);
                    }
                }
            }

            return m_AllSavePoints;
        }
    }

    public int index { get; set; }

    private static SavePoint m_Current;
    public CollisionChecker2D triggerArea; //交互区域
    private bool m_IsInSaveCD;

    private bool m_IsLocked = true;

    public static SavePoint current
    {
        get => m_Current;
        set
        {
            if (m_Current != null)
            {
                m_Current.animator.SetBool("IsActive", false);
            }

            m_Current = value;
            if (value != null)
            {
                m_Current.animator.SetBool("IsActive", true);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        triggerArea.TriggerEnter2D += triggerArea_TriggerEnter2D;
    }

    public override void Run()
    {
        base.Run();

        // Assigning the property to itself runs the overriding setter, which places the trigger
        // area for the current direction.
        facingDirection = facingDirection;

        int chapterIndex = StoryMapManager.instance.currentChapterItem.model.ID;
        int index = allSavePoints.IndexOf(this);
        // Only the first ten save points map to level items. Later ones keep a null item and never
        // save, though touching them still makes them current.
        if (index < 10)
        {
            m_LevelItem = StoryMapManager.instance.levelItems[chapterIndex, index];
            isLocked = m_LevelItem.model.isLocked;
        }
        else
        {
            m_LevelItem = null;
        }
    }

    public bool isLocked
    {
        get { return m_IsLocked; }
        set
        {
            m_IsLocked = value;

            animator.SetBool("IsActive", !m_IsLocked);
        }
    }

    /// <summary>
    /// The setter fires Down on entering cooldown and Up on leaving it.
    /// </summary>
    public bool isInSaveCD
    {
        get { return m_IsInSaveCD; }
        set
        {
            m_IsInSaveCD = value;

            if (m_IsInSaveCD)
            {
                animator.SetTrigger("Down");
            }
            else
            {
                animator.SetTrigger("Up");
            }
        }
    }

    private bool CheckCanSave()
    {
        if (GameConfig.gameMode != GameMode.StoryMode)
        {
            return false;
        }

        return isInSaveCD == false;
    }

    /// <summary>
    /// Offsets are local to the save point: Down is 0.8 below, Right and Left are 0.8 to that side,
    /// Up is 0.6 below.
    /// </summary>
    public Vector2 GetTriggerPos()
    {
        var pos = Vector2.zero;
        switch (facingDirection)
        {
            case Direction.Down:
                pos.x = 0;
                pos.y = -0.8F;
                break;

            case Direction.Right:
                pos.x = 0.8F;
                pos.y = 0;
                break;

            case Direction.Left:
                pos.x = -0.8F;
                pos.y = 0;
                break;

            case Direction.Up:
                pos.x = 0;
                pos.y = -0.6F;
                break;
        }

        return pos;
    }

    /// <summary>
    /// Respawn uses the trigger area's world position, so it follows the facing offset.
    /// </summary>
    public Vector2 GetRevivePos()
    {
        return triggerArea.transform.position;
    }

    private void triggerArea_TriggerEnter2D(Collider2D sender)
    {
        if (!sender.CompareTag("Player"))
        {
            return;
        }

        var player = sender.GetComponent<PlayerAction>();

        if (player == null || player.isDead)
        {
            return;
        }

        if (player.masterType != MasterType.Player)
        {
            return;
        }

        // Current changes even when no save happens, e.g. during cooldown or outside story mode.
        current = this;

        if (CheckCanSave() && m_LevelItem != null //添加初始重生点，不可获取LevelItem
        )
        {
            isInSaveCD = true;

            if (m_LevelItem == null)
            {
                return;
            }

            // The screenshot is delayed 0.1 s. Chapter 2, level 5 would give THUMBNAILS_PATH +
            // "2_5.png".
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.1f,
                () =>
                {
                    string path = TelvaTix.THUMBNAILS_PATH + m_LevelItem.model.chapterID + "_" +
                                m_LevelItem.model.ID + ".png";

                    UnityExtendAPI.CaptureScreenshot(Camera.main, path);
                }));

            // The edited model is written back to the level item after unlocking.
            var m = m_LevelItem.model;
            if (m.isLocked)
            {
                m.isLocked = false;
                m_LevelItem.model = m;
                // A repair ticket is offered only on the first unlock, and the hint appears only
                // when AddRepairTicket returns true.
                if (GameDataManager.AddRepairTicket())
                {
                    HUDManager.instance.ShowTextInScreenCenter(L10NManager.instance["ui_hint_give_repair_ticket"], 60);
                }
            }

            isLocked = m_LevelItem.model.isLocked;

            //显示保存成功或正在保存
            HUDManager.instance.HudText.NewText(L10NManager.instance["ui_hint_autosaving"], player.transform,
                Color.white, 40, 25, 30, 2.2F);

            //保存数据
            SaveManager.instance.Save(false, () =>
            {
                // After the save callback, success text and sound come 0.5 s later. The cooldown
                // then ends another 5 s after that and plays Up.
                StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.5F,
                    () =>
                    {
                        HUDManager.instance.HudText.NewText(L10NManager.instance["ui_hint_savesucceed"], player.transform,
                            Color.white, 40, 25, 30, 2.2F);
                        AudioManager.instance.Play2DSE(SE.save);
                        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(5F, () => { isInSaveCD = false; }));
                    }));
            });
        }
    }

    /// <summary>
    /// Every direction change also moves the trigger area, keeping it in line with GetTriggerPos.
    /// </summary>
    public override Direction facingDirection
    {
        get { return base.facingDirection; }
        set
        {
            base.facingDirection = value;

            triggerArea.transform.localPosition = GetTriggerPos();
        }
    }

    /// <summary>
    /// In map editing, a focused picker resets the secondary player's status with argument 2.
    /// </summary>
    public override void OnPlayerInteractiveWork(PlayerPicker picker)
    {
        base.OnPlayerInteractiveWork(picker);

        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            if (GameConfig.gameMode == GameMode.MapEditing)
            {
                if (picker.SelfPlayerAction.isFocus)
                {
                    PlayerManager.instance.ResetPlayerStatus(
                        PlayerManager.instance.secondaryPlayer,
                        2);
                }
            }
        }
    }

    private static List<SavePoint> m_AllSavePoints = new List<SavePoint>();
}
