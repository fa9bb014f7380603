/*
 * Applies a terrain effect to a player while the player's "Head" collider stays inside this grid's
 * trigger, and restores the player's own terrainEffect on exit. Assigning model copies its
 * terrainIndex and effect into the public fields, and Run and Stop switch on and off the collider
 * that drives both callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerrainGridEx : SRGridBase
{
    public Location location;
    public int terrainIndex = 5;
    public TerrainEffect effect = TerrainEffect.Slow;

    private TerrainInfo m_Model;
    public TerrainInfo model{
        get {
            return m_Model;
        }
        set{
            m_Model = value;
            terrainIndex = m_Model.terrainIndex;
            effect = m_Model.effect;
        }
    }

    private PlayerAction m_TempPlayer;
    [SerializeField]
    private BoxCollider2D m_RuntimeCollider;
    public void Run(){
        m_RuntimeCollider.enabled = true;
    }
    public void Stop(){
        m_RuntimeCollider.enabled = false;
    }

    /// <summary>
    /// Runs on every physics step while the colliders overlap, so the effect is rewritten each
    /// step; players whose effectedByTerrain is false get None instead.
    /// </summary>
    void OnTriggerStay2D(Collider2D target)
    {
        if(target.gameObject.name == "Head")
        {
            m_TempPlayer = target.GetComponentInParent<PlayerAction>();
            if (m_TempPlayer.effectedByTerrain)
            {
                m_TempPlayer.exTerrainEffect = effect;
            }
            else
            {
                m_TempPlayer.exTerrainEffect = TerrainEffect.None;
            }
        }
    }

    void OnTriggerExit2D(Collider2D target)
    {
        if(target.gameObject.name == "Head")
        {
            m_TempPlayer = target.GetComponentInParent<PlayerAction>();
            m_TempPlayer.exTerrainEffect = m_TempPlayer.terrainEffect;
        }
    }
}
