/*
 * Gives static access to three PathologicalGames spawn pools (flying props, sprite grids and
 * effects). Each is looked up once by its fixed key in PoolManager.Pools and then kept in a
 * private static field. The first read of each property must come after that pool is registered.
 */
using UnityEngine;

public class PoolRepertory
{
    static PathologicalGames.SpawnPool m_FlyingPropsPool;
    static PathologicalGames.SpawnPool m_TerrainGridsPool;
    static PathologicalGames.SpawnPool m_EffectPool;

    public static PathologicalGames.SpawnPool flyingPropsPool
    {
        get
        {
            // A destroyed SpawnPool compares equal to null under Unity's operator, so a read after
            // the pool is destroyed looks it up again.
            if (m_FlyingPropsPool == null)
            {
                m_FlyingPropsPool = PathologicalGames.PoolManager.Pools[ "FlyingProps" ];
            }
            return m_FlyingPropsPool;
        }
    }

    public static PathologicalGames.SpawnPool spriteGridsPool
    {
        get
        {
            if ( m_TerrainGridsPool == null )
            {
                m_TerrainGridsPool = PathologicalGames.PoolManager.Pools[ "SpriteGrids" ];
            }
            return m_TerrainGridsPool;
        }
    }

    public static PathologicalGames.SpawnPool effectPool
    {
        get
        {
            if ( m_EffectPool == null )
            {
                m_EffectPool = PathologicalGames.PoolManager.Pools[ "Effect" ];
            }
            return m_EffectPool;
        }
    }
}
