/*
 * Chooses which nearby interactable component the player can use, highlights it, and triggers it
 * when the interact key is pressed. Components entering the child trigger range must pass
 * CheckColliderCondition to join interactiveList, and leaving ones are dropped. After each change,
 * GetInteractiveTarget prunes stale entries and takes the first one. Assigning the target ends any
 * running interaction on the old one and moves the EdgeHelper outline. Each Update keeps the hint
 * icon over the target and fires OnPlayerInteractiveWork while the player is focused, alive and
 * pressing the interact key.
 */
using UnityEngine;

/// <summary>
/// 交互挑选器
/// </summary>
public class PlayerPicker : MonoBehaviour {
    public Material OutLineMaterial;
    public PlayerAction SelfPlayerAction;
    public Transform InteractiveIcon; //交互提示框

    private CircleCollider2D m_PickCollider; //挑选范围碰撞

    private ComponentBase m_interactiveTarget; //可交互对象
    private Vector3 defaultPositionOffset;

    /// <summary>
    /// The first read finds the child Helper_PickedRange and subscribes to its trigger events.
    /// Update reads this property every frame, which is what wires the events up.
    /// </summary>
    public CircleCollider2D pickCollider {
        get {
            if (m_PickCollider == null) {
                Transform range = transform.Find("Helper_PickedRange");
                CollisionChecker2D checker = range.GetComponent<CollisionChecker2D>();
                checker.TriggerEnter2D += PickColliderOnTriggerEnter2D;
                checker.TriggerExit2D += PickColliderOnTriggerExit2D;
                m_PickCollider = range.GetComponent<CircleCollider2D>();
            }
            return m_PickCollider;
        }
    }

    public ComponentBase CurrentInteractiveTarget {
        get { return interactiveTarget; }
    }

    private void Awake() {
        SelfPlayerAction = GetComponent<PlayerAction>();
        // Icon offset relative to a target, captured from the icon's starting local position.
        defaultPositionOffset = InteractiveIcon.transform.localPosition;
    }

    private void Update() {
        // The icon is positioned, and interaction checked, only while a target exists.
        if (pickCollider == null || interactiveTarget == null) return;
        FixPosition();
        if (CanUsePick && PlayerActionInputManager.instance.IsInputInteractive())
            CurrentInteractiveTarget.OnPlayerInteractiveWork(this);
    }

    private bool CheckColliderCondition(Collider2D other) {
        // All four conditions must hold: the ComponentLayer layer, a ComponentBase, a passing
        // CheckInteractiveCondition for this player, and isInteractiveable set.
        if (other.gameObject.layer != LayerMask.NameToLayer("ComponentLayer")) return false;
        if (other.GetComponent<ComponentBase>() == null) return false;
        if (other.GetComponent<ComponentBase>().CheckInteractiveCondition(SelfPlayerAction) == false) return false;
        if (other.GetComponent<ComponentBase>().isInteractiveable) return true;
        return false;
    }

    //当前交互对象
    private ComponentBase interactiveTarget {
        get { return m_interactiveTarget; }
        set {
            // Side effects run only on a real change, so assigning the same target again does
            // nothing extra. Every target must carry an EdgeHelper, which is switched off on the
            // old target and on for the new one.
            if (m_interactiveTarget != value) {
                if (m_interactiveTarget != null && m_interactiveTarget.IsInteractiving()) {
                    m_interactiveTarget.OnPlayerInteractiveOver(this);
                }

                if (m_interactiveTarget != null) {
                    m_interactiveTarget.GetComponent<EdgeHelper>().SetEdgeState(false);
                }

                m_interactiveTarget = value;

                if (m_interactiveTarget != null) {
                    m_interactiveTarget.GetComponent<EdgeHelper>().SetEdgeState(true);
                }

            } else {
                m_interactiveTarget = value;
            }
        }
    }

    //脚下碰撞器
    private void PickColliderOnTriggerEnter2D(Collider2D other) {
        if (!CheckColliderCondition(other)) return;
        ComponentBase component = other.GetComponent<ComponentBase>();
        if (!interactiveList.Contains(component)) {
            interactiveList.Add(component);
            GetInteractiveTarget();
        }
    }

    //离开脚下碰撞器
    private void PickColliderOnTriggerExit2D(Collider2D other) {
        // Leaving is not filtered by CheckColliderCondition, so any listed component is removed
        // when it exits.
        ComponentBase component = other.GetComponent<ComponentBase>();
        if (component == null || !interactiveList.Contains(component)) return;
        interactiveList.Remove(component);
        GetInteractiveTarget();
    }

    /// <summary>
    /// Holds the candidates in range in arrival order. The earliest entry that is still valid
    /// becomes the target.
    /// </summary>
    private System.Collections.Generic.List<ComponentBase> interactiveList = new System.Collections.Generic.List<ComponentBase>();
    /// <summary>
    /// 得到交互对象
    /// </summary>
    public void GetInteractiveTarget() {
        // Destroyed, inactive or no longer interactable entries are dropped before choosing. A
        // component switched off while in range therefore loses the target on the next call.
        interactiveList.RemoveAll(new System.Predicate<ComponentBase>(
            (ComponentBase cb) => {
                if (cb == null || cb.gameObject == null || cb.gameObject.activeInHierarchy == false || cb.isInteractiveable == false) return true;
                return false;
            }
        ));
        if (interactiveList.Count > 0)
            interactiveTarget = interactiveList[0];
        else
            interactiveTarget = null;
    }

    /// <summary>
    /// 固定提示框位置
    /// </summary>
    private void FixPosition() {
        // While unparented, localPosition equals world position, so the icon lands at the target's
        // position plus the offset, with no rotation. Reparenting then keeps that world pose.
        InteractiveIcon.transform.SetParent(null);//脱离师傅
        InteractiveIcon.transform.localEulerAngles = new Vector3(0, 0, 0);
        InteractiveIcon.transform.localPosition = defaultPositionOffset + interactiveTarget.transform.position;
        InteractiveIcon.transform.SetParent(transform);//返回师傅
    }

    #region Public Method
    /// <summary>
    /// Bypasses interactiveList, so the next trigger enter or exit, which recalculates from the
    /// list, can replace this target.
    /// </summary>
    public void ForceSetTarget(ComponentBase component) {
        interactiveTarget = component;
    }
    public void ClearTarget() {
        interactiveTarget = null;
    }

    #endregion

    /// <summary>
    /// 是否可以使用拾取器
    /// </summary>
    public bool CanUsePick {
        get {
            if (SelfPlayerAction.isFocus == true && SelfPlayerAction.isDead == false)
                return true;
            return false;
        }
    }
}
