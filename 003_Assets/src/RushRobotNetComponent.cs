/*
 * On the server, every frame copies the attached RushRobot's target direction into a SyncVar,
 * which UNet replicates to clients; clients only receive it.
 */
using UnityEngine;
using UnityEngine.Networking;

public class RushRobotNetComponent : NetComponent
{

    [SyncVar]
    public Vector3 TargetDirection;
    RushRobot self;
    public override void PreStartClient()
    {
        base.PreStartClient();
        self = transform.GetComponent<RushRobot>();
    }

    void Update()
    {
        SetSyncVar();
    }
    void SetSyncVar()
    {
        if (!isServer)
        {
            return;
        }
        TargetDirection = self.GetTargetDirection();
    }
}
