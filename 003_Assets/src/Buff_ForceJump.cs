/*
 * Pushes the player along m_ForceDirection by m_ForceDistance with DOTween while taking away
 * control, the main collider and terrain effects, and plays a scale pulse over the same duration.
 * The buff begins as WithInvincible and drops to Normal late in its run, and OnRemove restores
 * control and the collider only when the player is alive.
 */
using DG.Tweening;
using UnityEngine;

public class Buff_ForceJump : BuffBase
{
    private float m_ResetTime;
    private bool m_HasReset;

    public float m_ForceDistance = 6.4f; // 玩家的跳跃距离，如果绳子的长度有改变，需要修改
    public Vector2 m_ForceDirection = Vector2.zero;

    public Buff_ForceJump()
	{
		lastTime = 2f;
		m_BuffName = "强制跳跃";
		buffEffect = BuffEffect.WithInvincible;
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnAdd()
	{
		base.OnAdd();
        // With the default lastTime of 2 this is 0.2, the lastTimer value at which OnLast switches
        // the buff to Normal.
        m_ResetTime = lastTime * 0.1f;
        m_HasReset = false;
    }

    public override void OnDoEffect()
    {
        base.OnDoEffect();

        playerAction.ZOrder = 50;
        playerAction.canControl = false;
        playerAction.mainCollider.enabled = false;
        Vector3 direction = m_ForceDirection;
        playerAction.wheelController.StopAllParticleExcpetSpecial(null);
        playerAction.effectedByTerrain = false;
        // The direction is not normalized here, so the travel is m_ForceDistance times its length,
        // and a zero direction moves nothing; the fixed update keeps the tween in step with
        // physics.
        playerAction.transform.DOMove(playerAction.transform.position + direction * m_ForceDistance, lastTime).SetEase(Ease.OutQuad).SetUpdate(UpdateType.Fixed).SetAutoKill();
        // The scale grows to 1.3x over half of lastTime and yoyos back over the other half; on
        // completion it is set to Vector3.one, not to the starting scale.
        playerAction.transform.DOScale(playerAction.transform.localScale * 1.3f, lastTime / 2f).SetEase(Ease.OutQuart).SetLoops(2, LoopType.Yoyo).SetAutoKill().OnComplete(() => {
            playerAction.transform.localScale = Vector3.one;
            playerAction.effectedByTerrain = true;

        });
    }

    public override void OnRemove()
    {
        playerAction.wheelController.canTrailActive = true;
        playerAction.ZOrder = 2;
        playerAction.mainCollider.enabled = !playerAction.isDead;
        playerAction.canControl = !playerAction.isDead;
        playerAction.ResetColliders();
        base.OnRemove();

        playerAction.terrainEffect = TerrainEffect.None;
    }

    public override void OnLast()
    {
        base.OnLast();

        if (lastTimer <= m_ResetTime && !m_HasReset)
        {
            Reset();
        }
    }

    private void Reset()
    {
        buffEffect = BuffEffect.Normal;
        // The flag keeps Reset to one run per OnAdd.
        m_HasReset = true;
    }

}
