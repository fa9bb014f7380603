/*
 * Plays the multiplayer result animation, clear, victory or lost, through a single global
 * instance.
 */
using UnityEngine;

/// <summary>
/// 多人模式结果动画：晋级、胜利、失败各对应动画机的一个状态
/// </summary>
public class GameResultUIAnimationController : MonoBehaviour
{
    public static GameResultUIAnimationController instance { get; private set; }

    Animator m_Animator;

    void Awake()
    {
        instance = this;
        m_Animator = GetComponent<Animator>();
    }

    public void DoPlayClear()
    {
        // Layer 0 at normalized time 0 restarts the state from its start, even when it is already
        // playing.
        m_Animator.Play("Clear", 0, 0);
    }

    public void DoPlayVictory()
    {
        m_Animator.Play("Victory", 0, 0);
    }

    public void DoPlayLost()
    {
        m_Animator.Play("Lost", 0, 0);
    }
}
