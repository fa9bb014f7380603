/*
 * Keeps track of living players inside any of several trigger areas, so a caller can ask whether a
 * given player is still within rush range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RushAI : MonoBehaviour
{
    public CollisionChecker2D[] TriggerAreas;
    /// <summary>
    /// The Contains check in TargetEnter keeps each player in the list at most once.
    /// </summary>
    private List<PlayerAction> WatchPlayesList = new List<PlayerAction>();

    /// <summary>
    /// 逻辑上调整
    /// 1.当怪物冲刺的时候需要验证目标是否已经死亡
    /// 2.当目标不在判定冲刺列表中的时候进行删除
    /// </summary>

    public bool IsStayTriggerArea(PlayerAction action)
    {
        // Dead players are purged before the check, so a player who died inside an area reports
        // false without ever leaving it.
        FixWatchList();
        return WatchPlayesList.Contains(action);
    }

    void FixWatchList()
    {
        //删除已经死亡的目标
        WatchPlayesList.RemoveAll((player) => { return player.isDead; });
    }

    void Start()
    {
        foreach (CollisionChecker2D cc in TriggerAreas)
        {
            // All areas share one list: leaving any area removes the player, even if the player is
            // still inside another area.
            cc.TriggerEnter2D += TargetEnter;
            cc.TriggerExit2D += TargetOut;
        }
    }

    void TargetEnter(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        // The PlayerAction must be on the collider's own object; one on a parent is not found.
        PlayerAction action = other.GetComponent<PlayerAction>();
        if (action == null)
        {
            return;
        }
        if (action.isDead)
        {
            return;
        }
        if (!WatchPlayesList.Contains(action))
        {
            WatchPlayesList.Add(action);
        }
    }

    void TargetOut(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        PlayerAction action = other.GetComponent<PlayerAction>();
        // A null action, from a collider without PlayerAction, is never in the list, so nothing is
        // removed.
        if (WatchPlayesList.Contains(action))
        {
            WatchPlayesList.Remove(action);
        }
    }
}
