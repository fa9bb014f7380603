/// <summary>
/// 操作模式
/// </summary>
public enum ControlMode
{
    /// <summary>
    /// Value zero, so a default ControlMode is AxisMove.
    /// </summary>
    AxisMove,
    MouseMove,
}
