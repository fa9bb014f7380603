/// <summary>
/// Holds one player's save fields and copies them through ICloneable.
/// </summary>
public class GameData : System.ICloneable
{
    public int repair_ticket = 0;

    public bool infinite_repair_ticket = false;

    public int device_type = 0;

    public int create_time = 0;

    public bool received_novice_pack = false;

    public int received_daily_pack_time = 0;
    public int received_small_pack_time = 0;

    public object Clone()
    {
        // A shallow copy is complete here, since every field is an int or bool.
        return this.MemberwiseClone();
    }
}
