/// <summary>
/// Serializable integer width and height pair that prints as "(width,height)".
/// </summary>
[System.Serializable]
public struct Size
{
    public int width;
    public int height;

    public Size(int w, int h)
    {
        width = w;
        height = h;
    }

    public override string ToString()
    {
        return "(" + width + "," + height + ")";
    }
}
