/*
 * Chooses which wheel-trail particle system plays for a player, based on the terrain effect passed
 * to UpdateTrailType. Start collects the child particle systems in hierarchy order, and their
 * index picks the trail: 0 for normal ground, 1 for slippery and mortal, and 2 for very slippery.
 * StopAllParticleExcpetSpecial stops all systems but one and remembers the one it started, so
 * repeated calls don't restart it. Each physics step sets every trail's start rotation to
 * trailAngle, and stops all trails while the root PlayerAction is dead.
 */
using System.Collections.Generic;
using UnityEngine;

public class WheelTrailController : MonoBehaviour
{
    /// <summary>
    /// Written to each system's main.startRotation every physics step; the particle system reads
    /// this value in radians.
    /// </summary>
    public float trailAngle;

    /// <summary>
    /// When false, UpdateTrailType switches every trail object off whatever the terrain.
    /// </summary>
    [HideInInspector]
    public bool canTrailActive = true;
    /// <summary>
    /// The system last started, so that calling again with the same one does not call Play again; a
    /// call with no special system clears it.
    /// </summary>
    private ParticleSystem m_LastPlayingParticleSystem;
    private List<ParticleSystem> m_TrailList = new List<ParticleSystem>();


    private PlayerAction m_PlayerAction;
    void Start()
    {
        m_PlayerAction = transform.root.GetComponent<PlayerAction>();
        foreach (var trailSys in transform.GetComponentsInChildren<ParticleSystem>())
        {
            m_TrailList.Add(trailSys);
        }

        // Needs at least one child particle system. UpdateTrailType also indexes 1 and 2, so the
        // terrain cases need three.
        StopAllParticleExcpetSpecial(m_TrailList[0]);
    }

    void FixedUpdate()
    {
        // Stops all trails on every step while dead. The rotation update below still runs.
        if (m_PlayerAction.isDead)
        {
            StopAllParticleExcpetSpecial();
        }

        foreach (var item in m_TrailList)
        {
            // The main module is a struct handle, and assigning through this local copy still
            // changes the particle system.
            var moudle = item.main;
            moudle.startRotation = trailAngle;
        }
    }

    /// <summary>
    /// Switches the GameObjects on or off and leaves their play state unchanged.
    /// </summary>
    public void SetTrailActive(bool flag)
    {
        foreach (ParticleSystem item in m_TrailList)
        {
            item.gameObject.SetActive(flag);
        }
    }

    /// <summary>
    /// The special system is never stopped. For example, if index 0 was playing and index 1 is
    /// passed, index 0 stops, index 1 plays and is remembered, and index 2 stops. Passing index 1
    /// again stops only 0 and 2.
    /// </summary>
    public void StopAllParticleExcpetSpecial(ParticleSystem special = null)
    {
        foreach (ParticleSystem item in m_TrailList)
        {
            if (special != null && item == special)
            {
                if (m_LastPlayingParticleSystem != special)
                {
                    special.Play();
                    m_LastPlayingParticleSystem = special;
                }
            }
            else
            {
                item.Stop();
            }
        }
        if (special == null)
        {
            m_LastPlayingParticleSystem = null;
        }
    }

    public void UpdateTrailType(TerrainEffect effect)
    {
        if (m_TrailList.Count == 0)
        {
            return;
        }
        if (canTrailActive)
        {
            // When the player isn't affected by terrain, the trail objects stay active but none of
            // them plays.
            if (m_PlayerAction.effectedByTerrain)
            {
                switch (effect)
                {
                    case TerrainEffect.None:
                        SetTrailActive(true);
                        StopAllParticleExcpetSpecial(m_TrailList[0]);
                        break;
                    case TerrainEffect.Slippery:
                        SetTrailActive(true);
                        StopAllParticleExcpetSpecial(m_TrailList[1]);
                        break;
                    case TerrainEffect.VerySlippery:
                        SetTrailActive(true);
                        StopAllParticleExcpetSpecial(m_TrailList[2]);
                        break;
                    case TerrainEffect.Mortal:
                        SetTrailActive(true);
                        StopAllParticleExcpetSpecial(m_TrailList[1]);
                        break;
                    case TerrainEffect.Obstacle:
                        // Hides the trails without stopping them, so the remembered system stays
                        // as it was.
                        SetTrailActive(false);
                        break;
                    case TerrainEffect.Abyss:
                        SetTrailActive(true);
                        StopAllParticleExcpetSpecial();
                        break;
                    default:
                        SetTrailActive(true);
                        StopAllParticleExcpetSpecial(m_TrailList[0]);
                        break;
                }
            }
            else
            {
                SetTrailActive(true);
                StopAllParticleExcpetSpecial();
            }
        }
        else
        {
            SetTrailActive(false);
        }
    }
}
