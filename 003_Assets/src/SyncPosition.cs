using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 通用的坐标(3D)同步脚本.
/// </summary>
[NetworkSettings( channel = 0 , sendInterval = 0.05f )]
public class SyncPosition : NetworkBehaviour
{
    #region Variables

    /// <summary>
    /// 已同步更新到本地的坐标
    /// 有必要时应该直接设置Position属性，而不是给偏移值。
    /// </summary>
    [SyncVar( hook = "OnSyncPos" )]
    Vector3 m_SyncPos;

    /// <summary>
    /// 缓存的Transform.
    /// </summary>
    Transform m_TargetTransform;

    /// <summary>
    /// 是否强制更新坐标.
    /// </summary>
    public bool isNetComponent;

    /// <summary>
    /// 用于插值的速率因子.
    /// </summary>
    public float lerpRate = 16;

    /// <summary>
    /// 判断发生坐标变化的阀值.
    /// </summary>
    public float movementThreshold = 0.1f;

    /// <summary>
    /// 超过此距离时直接设置坐标，不再插值.
    /// </summary>
    public float maxDistance = 1.5f;

    /// <summary>
    /// 用来记录上次坐标，以判断是否发生坐标变化.
    /// </summary>
    Vector3 m_LastPos;
    #endregion

    #region Unity Messages

    // Use this for initialization
    void Start()
    {
        m_TargetTransform = transform;//缓存Transform以加快访问速度

        m_SyncPos = m_TargetTransform.position;

        if (isNetComponent)
        {
            lerpRate = 5;
        }
    }

    [ClientCallback]
    void Update()
    {
        if (!NetworkClient.active) return;

        TransformPosition();
    }

    [ClientCallback]
    void FixedUpdate()
    {
        if (!NetworkClient.active) return;

        LerpPosition();
    }

    #endregion

    #region Client

    void LerpPosition()
    {
        if (!isNetComponent)
        {
            if (!isLocalPlayer)
            {
                if (Vector3.Distance(m_TargetTransform.position, m_SyncPos) > maxDistance)
                {
                    m_TargetTransform.position = m_SyncPos;
                }
                else
                {
                    m_TargetTransform.position = Vector3.Lerp(m_TargetTransform.position, m_SyncPos, Time.fixedDeltaTime * lerpRate);
                }
            }
        }
        else
        {
            if (!isServer)
            {
                m_TargetTransform.position = Vector3.Lerp(m_TargetTransform.position, m_SyncPos, Time.fixedDeltaTime * lerpRate);
            }
        }
    }
    #endregion

    #region Command (Client Only)
    /// <summary>
    /// 命令服务器更新坐标.
    /// </summary>
    [Command]
    void CmdSyncPos(Vector3 pos)
    {
        m_SyncPos = pos;
    }
    #endregion

    #region Server
    void TransformPosition()
    {
        if (!isNetComponent)
        {
            // Is the transform position beyond thresholds?
            if (isLocalPlayer && Vector3.Distance(m_TargetTransform.position, m_LastPos) > movementThreshold)
            {
                m_LastPos = m_TargetTransform.position;

                // Has authority i.e. we are on server or local UI player, set transform remotely. 
                if (!isServer)
                {
                    CmdSyncPos(m_TargetTransform.position);
                }
                else
                {
                    m_SyncPos = m_TargetTransform.position;
                }
            }
        }
        else
        {
            if (isServer && Vector3.Distance(m_TargetTransform.position, m_LastPos) > movementThreshold)
            {
                m_LastPos = m_TargetTransform.position;
                m_SyncPos = m_TargetTransform.position;
            }
        }
    }
    #endregion

    #region SyncVar
    /// <summary>
    /// 当坐标变化时，由服务器同步此坐标
    /// 注意无论使用什么方式更新，请直接设置Position属性，否则坐标插值会出现问题
    /// </summary>
    /// <remarks>
    /// the latestPos parameter is being passed into the corresponding hook.
    /// this is done automatically by codegen. the property setter also accepts one
    /// parameter of m_SyncPos's type.
    /// </remarks>
    void OnSyncPos(Vector3 latestPos)
    {
        m_SyncPos = latestPos;
    }
    #endregion
}
