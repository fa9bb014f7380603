/// <summary>
/// Raised when a component is removed from the map.
/// </summary>
public delegate void OnRemovedEventHandler();
