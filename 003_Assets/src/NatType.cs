/// <summary>
/// NAT类型
/// </summary>
public enum NatType
{
    /// <summary>
    /// -1 means no NAT result yet; 0 to 3 are detected types.
    /// </summary>
    NotObtain = -1,
    UdpBlocked = 0,
    FullCone = 1,
    RestrictedCone = 2,
    Symmetric = 3,
}
