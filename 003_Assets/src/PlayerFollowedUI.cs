using UnityEngine;

/// <summary>
/// 跟随玩家的界面，PlayerAction 只在玩家获得焦点时显示它
/// </summary>
public class PlayerFollowedUI : MonoBehaviour
{
}
