/*
 * Runs a pooled effect's life: Birth activates it, resets the timer and plays every child particle
 * system. Each frame, Update moves the effect onto an optional follow target and counts lifeTime.
 * When the time runs out it calls Death, which by default returns the effect to the pool, or just
 * hides it when the pool did not spawn it. The Set methods return the effect itself, so they can
 * be chained after spawning.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 特效基类：从特效池取出，Birth开始播放，存在lifeTime秒后（0为一直存在）Death，
/// Death之后DeSpwan放回池中以便复用
/// </summary>
public class EffectBase : MonoBehaviour
{
    /// <summary>
    /// 存在时间，0为一直存在直到调用Death
    /// </summary>
    public float lifeTime = 2f;

    private float m_LifeTimer;
    private bool m_IsAlive;
    private Transform m_Target;

    public virtual void Awake()
    {
    }

    public virtual void Update()
    {
        // Following runs before the timer, every frame until DeSpwan clears the target.
        if (m_Target != null)
        {
            transform.position = m_Target.position;
        }
        // A lifeTime of 0 or less never times out, so the effect lives until Death is called. With
        // lifeTime 2 at 60 frames a second, Death comes after about 120 frames.
        if (m_IsAlive && lifeTime > 0)
        {
            m_LifeTimer += Time.deltaTime;
            if (m_LifeTimer >= lifeTime)
            {
                // Cleared before Death so a subclass Death that does not despawn is not called
                // again next frame.
                m_IsAlive = false;
                Death();
            }
        }
    }

    public virtual void Birth()
    {
        gameObject.SetActive(true);
        m_LifeTimer = 0;
        m_IsAlive = true;
        StartCoroutine(OnBirth());
    }

    /// <summary>
    /// 出生时播放所有粒子
    /// </summary>
    public virtual IEnumerator OnBirth()
    {
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
        {
            particle.Play();
        }
        yield break;
    }

    public virtual void Death()
    {
        DeSpwan();
    }

    /// <summary>
    /// 放回特效池
    /// </summary>
    public virtual void DeSpwan()
    {
        m_IsAlive = false;
        m_Target = null;
        // Effects that were not spawned by the effect pool are only deactivated, because Despawn
        // expects a spawned instance.
        if (PoolRepertory.effectPool.IsSpawned(transform))
        {
            PoolRepertory.effectPool.Despawn(transform);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public EffectBase SetLifeTime(float time)
    {
        lifeTime = time;
        return this;
    }

    /// <summary>
    /// 跟随目标的位置
    /// </summary>
    public EffectBase SetToTarget(Transform target)
    {
        m_Target = target;
        transform.position = target.position;
        return this;
    }

    public EffectBase SetScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
        return this;
    }

    /// <summary>
    /// 朝向角度（绕z轴，朝上为0）
    /// </summary>
    public EffectBase SetFacingDirection(float angle)
    {
        transform.eulerAngles = new Vector3(0, 0, angle);
        return this;
    }
}
