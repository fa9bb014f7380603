/// <summary>
/// Rote trigger action codes start at 500, apart from the patrol code 300 that its base handles.
/// </summary>
public enum RoteTriggerActionType
{
    ChangeWarning = 500,
    ChangeConfirm,
}
