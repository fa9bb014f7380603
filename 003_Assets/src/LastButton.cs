using UnityEngine;

/// <summary>
/// 移动端的交互按钮，由 ControlPanel 显示或隐藏
/// </summary>
public class LastButton : MonoBehaviour
{
}
