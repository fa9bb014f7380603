using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 通用的旋转(Z轴)同步脚本.
/// </summary>
[NetworkSettings( channel = 0 , sendInterval = 0.05f )]
public class SyncRotation : NetworkBehaviour
{
    #region Variables
    /// <summary>
    /// 已同步更新到本地的旋转值
    /// </summary>
    [SyncVar( hook = "OnSyncRot" )]
    float m_SyncRot;

    /// <summary>
    /// 缓存的Transform.
    /// </summary>
    Transform m_TargetTransform;

    /// <summary>
    /// 用于插值的速率因子.
    /// </summary>
    public float lerpRate = 16;

    /// <summary>
    /// 判断发生旋转变化的阀值.
    /// </summary>
    public int rotateThreshold = 1;

    /// <summary>
    /// 用来记录上次旋转值，以判断是否发生旋转变化.
    /// </summary>
    float m_LastRot;
    #endregion

    #region Unity Messages

    // Use this for initialization
    public void Start()
    {
        m_TargetTransform = transform;//缓存Transform以加快访问速度

        m_SyncRot = m_TargetTransform.eulerAngles.z;
    }


    [ClientCallback]
    void Update()
    {
        if (!NetworkClient.active) return;

        TransformRotation();
    }

    [ClientCallback]
    void FixedUpdate()
    {
        if (!NetworkClient.active) return;

        LerpRotation();
    }

    #endregion

    #region Client
    void LerpRotation()
    {
        if (!isLocalPlayer)
        {
            //通常朝向应该会直接转
            m_TargetTransform.rotation = Quaternion.Lerp(m_TargetTransform.rotation, Quaternion.Euler(0, 0, m_SyncRot), Time.fixedDeltaTime * lerpRate);
        }
    }
    #endregion

    #region Command
    /// <summary>
    /// Command function is like a sync var hook, invoked on the server
    /// </summary>
    [Command]
    void CmdSyncRot(float rot)
    {
        m_SyncRot = rot;
    }
    #endregion

    #region Server
    void TransformRotation()
    {
        if (isLocalPlayer)
        {
            // Is the transform rotation beyond thresholds?
            if (CheckIfBeyondThreshold(m_TargetTransform.localEulerAngles.z, m_LastRot))
            {
                m_LastRot = m_TargetTransform.eulerAngles.z;

                // Has authority i.e. we are on server or local UI player, set transform remotely. 
                if (!isServer)
                {
                    CmdSyncRot(m_TargetTransform.eulerAngles.z);
                }
                else
                {
                    m_SyncRot = m_TargetTransform.eulerAngles.z;
                }
            }
        }
    }
    #endregion

    #region SyncVar
    /// <summary>
    /// 当旋转值变化时，由服务器同步此旋转值
    /// </summary>
    /// <remarks>
    /// the latestRot parameter is being passed into the corresponding hook.
    /// this is done automatically by codegen. the property setter also accepts one
    /// parameter of m_SyncRot's type.
    /// </remarks>
    void OnSyncRot(float latestRot)
    {
        m_SyncRot = latestRot;
    }
    #endregion

    bool CheckIfBeyondThreshold(float rot1, float rot2)
    {
        if (Mathf.Abs(rot1 - rot2) > rotateThreshold)
        {
            return true;
        }
        return false;
    }
}
