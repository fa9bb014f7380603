using UnityEngine;

/// <summary>
/// A Vector3 in the plain public fields LitJson writes and reads.
/// </summary>
public class LitVector3
{
    public float x;
    public float y;
    public float z;

    public LitVector3()
    {
    }

    public LitVector3(Vector3 v) : this(v.x, v.y, v.z)
    {
    }

    public LitVector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Vector3 Parse()
    {
        return new Vector3(x, y, z);
    }
}
