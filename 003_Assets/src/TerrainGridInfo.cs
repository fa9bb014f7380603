/*
 * Describes one terrain grid cell: its location, world position, visibility, terrain index and
 * effect, plus a 3 by 3 grid of sub-sprites.
 */
using UnityEngine;
using System;

[Serializable]
public class TerrainGridInfo
{
    public Location location;
    public Vector3 position;
    public bool isShow;
    public int terrainIndex;
    public Sprite[,] subGridSprites;

    public TerrainEffect effect;

    public TerrainGridInfo()
    {
        subGridSprites = new Sprite[3, 3];
    }
}
