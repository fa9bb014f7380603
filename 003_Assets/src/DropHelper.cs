/*
 * Animates a spawned component being thrown up and dropped onto a chosen spot, then hands it
 * control. The caller passes the component to SetIn, sets bounds, robotType and createFactory, and
 * then calls DoStartThrow. The throw leads into DoStartDrop, then DropComplete, and one second
 * later DelayStart. During the sequence the component is disabled and its own shadow hidden, while
 * this object's shadow marks the landing point. The helper destroys itself at the end, or earlier
 * if the component is destroyed mid-flight.
 */
using UnityEngine;
using DG.Tweening;

public class DropHelper : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer m_ShadowSR;
    public float DropTime = 0.5f;
    public float DropHeight = 3.2f;
    private ComponentBase dropComponent;
    private SpriteRenderer dropCompShadowSr;

    public Boss_RobotFactory.RobotType robotType;
    private Animator m_Animator;
    [HideInInspector]
    public Bounds bounds;
    public Boss_RobotFactory createFactory;

    public bool StartDrop;

    private void Awake()
    {
        m_Animator = GetComponent<Animator>();
    }

    public void SetIn(ComponentBase tarBase)
    {
        dropComponent = tarBase;
        // Copies the sprite, tint and scale of the component's child named Shadow so the landing
        // marker matches it; that child must exist, because later steps toggle it.
        dropCompShadowSr = dropComponent.transform.Find("Shadow").GetComponent<SpriteRenderer>();
        if (dropCompShadowSr != null)
        {
            m_ShadowSR.sprite = dropCompShadowSr.sprite;
            m_ShadowSR.color = dropCompShadowSr.color;
            m_ShadowSR.transform.localScale = dropCompShadowSr.transform.localScale;
        }
    }

    public void DoStartThrow(Vector2 dropPosition)
    {
        dropCompShadowSr.enabled = false;
        dropComponent.enabled = false;
        // Arms the Update check that removes this helper if the component is destroyed during
        // flight.
        StartDrop = true;
        // After a 0.5 s delay the component rises by DropHeight over DropTime, fast at first and
        // slow at the end; the factory effect turns on when the rise actually begins.
        dropComponent.transform.DOLocalMoveY(dropComponent.transform.position.y + DropHeight, DropTime).SetEase(Ease.OutQuart)
        .OnComplete(() =>
        {
            this.DOKill();
            DoStartDrop(dropPosition);
        }).SetDelay(0.5f).OnStart(() => {
            if(createFactory != null)
            {
                createFactory.SetEffectActive(true);
            }
        });
    }

    private void Update()
    {
        // Unity reports a destroyed component as null, so a robot destroyed mid-drop takes this
        // helper with it.
        if (StartDrop && dropComponent == null)
        {
            Destroy(this.gameObject);
        }
    }

    public void DoStartDrop(Vector2 dropPosition)
    {
        // The helper moves to the landing spot and shows its shadow there while the component's
        // sprite stays hidden.
        m_ShadowSR.enabled = true;
        dropComponent.enabled = false;
        this.transform.position = dropPosition;
        dropComponent.spriteRenderer.enabled = false;
        // After 1.5 s the component is placed DropHeight above the landing spot, made visible, and
        // falls onto dropPosition.y, slow at first and fast at the end.
        dropComponent.transform.DOLocalMoveY(dropPosition.y, DropTime).SetEase(Ease.InQuint)
            .OnComplete(DropComplete).SetDelay(1.5f).OnStart(() => {
                dropComponent.transform.position = dropPosition + new Vector2(0, DropHeight);
                dropComponent.spriteRenderer.enabled = true;
            });
    }

    private void DropComplete()
    {
        // Type selects the animation variant for each robot type; Effect on layer 2 and Smoke on
        // layer 1 restart from time 0.
        m_Animator.SetFloat("Type", (short)robotType);
        m_Animator.Play("Effect", 2, 0f);
        m_Animator.Play("Smoke", 1, 0f);
        if (createFactory != null)
        {
            createFactory.SetEffectActive(false);
        }
        // Cleared so Update stops watching; from here DelayStart handles cleanup.
        StartDrop = false;

        dropComponent.enabled = true;
        dropCompShadowSr.enabled = true;
        m_ShadowSR.enabled = false;
        switch (robotType)
        {
            case Boss_RobotFactory.RobotType.BoomRobot:
                dropComponent.facingDirection = Direction.Down;
                break;
            case Boss_RobotFactory.RobotType.CannonRobot:
                dropComponent.facingDirection = CommonTools.GetRandomDirection();
                break;
            case Boss_RobotFactory.RobotType.PatrolRobot:
                // The patrol robot gets a two-point path: its landing position and one random
                // point from GetValidPatrolPathPoint, both placed under the map's helper layer.
                var robotBase = dropComponent as PatrolRobot;
                robotBase.GetComponentInChildren<LineRenderer>().enabled = false;
                var firstPos = robotBase.transform.position;
                var secondPos = GetValidPatrolPathPoint(firstPos);
                var first = Instantiate(PatrolComponentBase.PathPointPrefab, firstPos, Quaternion.identity, MapCreater.instance.helperLayer);
                var second = Instantiate(PatrolComponentBase.PathPointPrefab, secondPos, Quaternion.identity, MapCreater.instance.helperLayer);
                robotBase.patrolPathSet.MoveSpeed = 1.6f;
                robotBase.patrolPathSet.AddNewPathPoint(first);
                robotBase.patrolPathSet.AddNewPathPoint(second);
                break;
            case Boss_RobotFactory.RobotType.RandomRobot:
                break;
            case Boss_RobotFactory.RobotType.BossRobot:
                var robot = dropComponent as BossRobot;
                robot.m_RushTime = 2;
                robot.m_RushCD = 3;
                robot.m_WatchRange = 6.4f;
                robot.rushDistance = 5;
                robot.watchCollider.enabled = false;
                // Z is reset to 0 so the boss sits on the map plane.
                robot.transform.position = new Vector3(robot.transform.position.x, robot.transform.position.y, 0);
                AudioManager.instance.Play2DSE(SE.BOSSdrop);
                // Camera movement is turned off for the 0.3 s shake and turned back on when it
                // ends.
                GameCamera.instance.transform.DOShakePosition(0.3f, 0.2f, 15, 90, false, false).OnStart(() =>
                {
                    GameCamera.instance.canMove = false;
                }).OnComplete(() =>
                {
                    GameCamera.instance.canMove = true;
                });
                break;
            default:
                break;
        }
        float endValue = dropComponent.transform.position.y + 0.1f;
        // A small landing bounce: the component moves up 0.1 in 0.1 s, and the second Yoyo loop
        // brings it back down.
        dropComponent.transform.DOLocalMoveY(endValue, 0.1f).SetLoops(2, LoopType.Yoyo);
        // Control passes to the component one second after landing.
        Invoke("DelayStart", 1);
    }

    /// <summary>
    /// 获取一个不在原地头尾且在地图内的巡逻路径点
    /// </summary>
    /// <param name="lastPos">上一个路径点</param>
    /// <returns></returns>
    Vector3 GetValidPatrolPathPoint(Vector3 lastPos)
    {
        // The integer overload excludes the upper bound, so this picks one of four directions.
        int randomDirectionIndex = Random.Range(0, 4);
        Vector3 randomDirection = Vector3.right;
        float maxDistance = 0f;
        float maxDistanceInTheMap = 0f;
        switch (randomDirectionIndex)
        {
            case 0:
                randomDirection = Vector3.up;
                maxDistance = bounds.size.y;
                // maxDistanceInTheMap is the gap from lastPos to the bounds edge in the chosen
                // direction; maxDistance is the full bounds size along that axis.
                maxDistanceInTheMap = bounds.extents.y + bounds.center.y - lastPos.y;
                break;
            case 1:
                randomDirection = Vector3.right;
                maxDistance = bounds.size.x;
                maxDistanceInTheMap = bounds.extents.x + bounds.center.x - lastPos.x;
                break;
            case 2:
                randomDirection = Vector3.down;
                maxDistance = bounds.size.y;
                maxDistanceInTheMap = lastPos.y - bounds.center.y + bounds.extents.y;
                break;
            case 3:
                randomDirection = Vector3.left;
                maxDistance = bounds.size.x;
                maxDistanceInTheMap = lastPos.x - bounds.center.x + bounds.extents.x;
                break;
            default:
                break;
        }
        // Example: bounds centre (0,0), extents (3,2), lastPos (1,0), direction right. Then
        // maxDistance is 6 and the room is 3 + 0 − 1 = 2, so a roll of 4.5 is cut to 2, giving
        // (3,0).
        float finalDistance = Random.Range(0.64f, maxDistance);
        var finalPos = lastPos + randomDirection * finalDistance;
        if (finalDistance > maxDistanceInTheMap)
        {
            finalDistance = maxDistanceInTheMap;
        }
        // The 0.64 minimum is applied after the edge limit and takes precedence over it.
        if (finalDistance < 0.64f)
        {
            finalDistance = 0.64f;
        }
        finalPos = lastPos + randomDirection * finalDistance;
        return finalPos;
    }

    void DelayStart()
    {
        if (dropComponent != null && dropComponent.gameObject != null)
        {
            // Starts the component's behaviour, then re-enables its animation, physics simulation
            // and updates.
            dropComponent.Run();
            if (dropComponent.animator != null)
            {
                dropComponent.animator.enabled = true;
            }
            if (dropComponent.RB2D != null)
            {
                dropComponent.RB2D.simulated = true;
            }
            dropComponent.isPause = false;
            if (robotType == Boss_RobotFactory.RobotType.BossRobot)
            {
                var robot = dropComponent as BossRobot;
                robot.watchCollider.enabled = false;
                robot.watchCollider.enabled = true;
            }
        }
        // The helper is destroyed whether or not the component still exists.
        Destroy(this.gameObject);
    }
}
