/// <summary>
/// Opening rewards; "Reward_" + the name is the reward's class. RewardManager draws from the
/// members with a RandomWeight and skips the CasualModeOnly ones in an elite map pack.
/// </summary>
public enum RewardType
{
    [RandomWeight(10)]
    Accel,
    [RandomWeight(10)]
    DriveFast,
    [RandomWeight(10)]
    FreedomDrive,
    [RandomWeight(10), CasualModeOnly]
    MultiSupplies,
    [RandomWeight(10)]
    PortalDevice,
    [RandomWeight(10)]
    Shield,
    [RandomWeight(10)]
    StrongTeamLifeProp,
    [RandomWeight(10)]
    TeamAccel,
    [RandomWeight(10), CasualModeOnly]
    TeamRevive,
}
