/// <summary>
/// 巡逻路径点（Helper_PathPoint）：放置时加入正在编辑的巡逻路径，拖动或删除时刷新路径
/// </summary>
public class PathPointComponent : ComponentBase
{
    /// <summary>
    /// 所属的巡逻路径
    /// </summary>
    public PatrolPathSet patrolComponent;

    public override void OnPlaced()
    {
        base.OnPlaced();
        // A point with no path joins the path being edited, if there is one. A point that already
        // belongs to a path is not added again.
        if (patrolComponent == null && PatrolPathSet.CurrentEditPathSet != null)
        {
            PatrolPathSet.CurrentEditPathSet.AddNewPathPoint(gameObject);
        }
    }

    protected override void OnMouseDrag()
    {
        base.OnMouseDrag();
        if (patrolComponent != null)
        {
            patrolComponent.OnPathPointChangePosition();
        }
    }

    public override void OnRemoved()
    {
        base.OnRemoved();
        if (patrolComponent != null)
        {
            transform.SetParent(null);
            patrolComponent.RemovePathPoint(gameObject);
        }
    }

    /// <summary>
    /// 立即销毁（巡逻被取消时）
    /// </summary>
    public void DestroySelfNow()
    {
        // Removed from the editor's list of placed components first, so the list keeps no
        // destroyed entry. DestroyImmediate removes the object at once rather than at the end of
        // the frame.
        MapCreater.instance.allPlacedComponents.Remove(this);
        DestroyImmediate(gameObject);
    }
}
