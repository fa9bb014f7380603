using System.ComponentModel;

/// <summary>
/// Story events that start an action group, valued from 0 in declaration order (the event
/// dropdown's index); each description is the dropdown's option text.
/// </summary>
public enum StoryEvent
{
    [Description("无事件")]
    Event_Null,
    [Description("游戏开始")]
    Event_GameStart,
    [Description("到达区域")]
    Event_ReachArea,
    [Description("BCU被摧毁")]
    Event_OnBCUDestroyed,
    [Description("重新开始")]
    Event_Retry,
}
