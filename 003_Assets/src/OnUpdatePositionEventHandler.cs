/// <summary>
/// Raised when a component's position changes in the editor.
/// </summary>
public delegate void OnUpdatePositionEventHandler();
