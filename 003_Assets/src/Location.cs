/// <summary>
/// Serializable integer grid coordinate with value equality on x and y and the text form "(x,y)";
/// GetScreenPointColor uses one to pick a screen pixel.
/// </summary>
[System.Serializable]
public struct Location
{
    public int x;
    public int y;

    public Location(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public override string ToString()
    {
        return "(" + x + "," + y + ")";
    }

    public override bool Equals(object obj)
    {
        if (!(obj is Location))
        {
            return false;
        }
        Location loc = (Location)obj;
        return loc.x == this.x && loc.y == this.y;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
