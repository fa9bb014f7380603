/// <summary>
/// Delegate type for exit-game handlers; it takes no arguments and returns nothing.
/// </summary>
public delegate void OnExitGameEventHandler();
