/// <summary>
/// Edit modes for placed components; the default value is PropertyEdit.
/// </summary>
public enum ComponentEditMode
{
    PropertyEdit,
    MultipleTranslate,
}
