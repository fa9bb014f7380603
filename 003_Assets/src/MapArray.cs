/*
 * Pressing T builds a 0/1 grid from MapCreater's terrain, with Abyss and Obstacle cells as 1. It
 * then stores a rotated copy in MazeItem_Rote, which the pathfinder reads through the static
 * instance. MazeX and MazeY read the rotated copy, so they work only after SetMazeItem has run
 * once.
 */
using UnityEngine;

public class MapArray : MonoBehaviour
{
    public int[,] MazeItem;

    public int[,] MazeItem_Rote;

    public static MapArray instance { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    public int MazeX
    {
        get { return MazeItem_Rote.GetLength(0); }
    }

    public int MazeY
    {
        get { return MazeItem_Rote.GetLength(1); }
    }

    // 解析地图点 并逆时针旋转90度适应 Unity的坐标系
    private void DoRote(bool clockwise = true)
    {
        string hidden = string.Empty;

        // The rotated array swaps the dimensions, so a 24 by 16 source becomes 16 by 24.
        MazeItem_Rote = new int[MazeItem.GetLength(1), MazeItem.GetLength(0)];

        for (int i = 0; i < MazeItem.GetLength(0); i++)
        {
            for (int j = 0; j < MazeItem.GetLength(1); j++)
            {
                if (!clockwise)
                {
                    MazeItem_Rote[MazeItem_Rote.GetLength(0) - 1 - j, i] = MazeItem[i, j];
                }
                else
                {
                    // With clockwise true, source [i, j] goes to [j, width - 1 - i]. For width 24,
                    // [0, 0] goes to [0, 23]; GetPositionOfMap in PathFindAgent reverses this
                    // mapping.
                    MazeItem_Rote[j, MazeItem_Rote.GetLength(1) - 1 - i] = MazeItem[i, j];
                }
            }
        }
        // Prints the rotated grid one row per line for checking in the console.
        for (int i = 0; i < MazeX; i++)
        {
            for (int j = 0; j < MazeY; j++)
            {
                hidden += MazeItem_Rote[i, j];
            }
            hidden += "\n";
        }
        print(hidden);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            //解析地图数组
            SetMazeItem();
        }
    }

    // 解析地图数据=>24*16级别数组
    public void SetMazeItem()
    {
        print("Parsing MazeItem...");
        // Sized by MapCreater's grid width and height and indexed [x, y], the same way as
        // allTerrainGrids.
        MazeItem = new int[MapCreater.instance.mapGridSize.width, MapCreater.instance.mapGridSize.height];

        string hidden = string.Empty;

        for (int i = 0; i < MapCreater.instance.mapGridSize.width; i++)
        {
            for (int j = 0; j < MapCreater.instance.mapGridSize.height; j++)
            {
                TerrainGrid terrain = MapCreater.instance.allTerrainGrids[i, j];
                if (terrain.effect == TerrainEffect.Abyss ||
                    terrain.effect == TerrainEffect.Obstacle)
                {
                    MazeItem[i, j] = 1;
                }
                else
                {
                    MazeItem[i, j] = 0;
                }
                hidden += MazeItem[i, j];
            }
            hidden += "\n";
        }



        print("迷宫数组生成完毕");
        print(hidden);

        // Has to come after MazeItem is filled, because DoRote sizes its output from MazeItem.
        DoRote(true);
    }
}
