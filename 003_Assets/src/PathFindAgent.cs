/*
 * On right click, the agent's position and the cursor's world position become cells of MapArray's
 * rotated grid. A coroutine runs an A* search over four-neighbour cells and stores the route as
 * world positions in path. Update then walks the agent cell by cell with Move, and GetTarget
 * supplies each next waypoint. MapArray.SetMazeItem must already have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathFindAgent : MonoBehaviour
{
    // 行走目的地
    private Vector3 target = Vector3.zero;

    // 移动速度
    private float speed = 4;

    int[,] MazeItem; //建立一个自动地图数组

    GameObject agent;//主角
    /// <summary>
    /// Set true when the search ends, whether the end was found or the open list ran empty; it
    /// stops the loop in Pathing.
    /// </summary>
    bool noroad;

    //最后一次没有找到路
    Grids_3D[,] map;//建立一个状态数组

    ArrayList openList;
    ArrayList closeList;
    List<Vector3> path;
    public List<Vector3> Path
    {
        get { return path; }
    }

    int xStart = 1;       //点A
    int yStart = 1;
    int xEnd = 8;        //点B
    int yEnd = 8;
    /// <summary>
    /// Counts the waypoints GetTarget has already handed out; StopPathing resets it to 0.
    /// </summary>
    int n;

    Vector3 targetPosition;   //目的地坐标

    void Start()
    {
        Init();
    }

    void Init()
    {
        agent = this.gameObject;

        //A星算法所需的数据结构
        openList = new ArrayList();
        closeList = new ArrayList();
        path = new List<Vector3>();

        target = agent.transform.position;
    }

    /// <summary>
    /// Places the position between the centres of two corner terrain cells, scales and rounds it,
    /// then mirrors both axes into the rotated grid and clamps. With height 17, a point halfway
    /// along x gives round(0.5 * 16) = 8, then MazeX - 1 - 8 = 8.
    /// </summary>
    Vector2 PositionToGridIndex(Vector3 position)
    {
        Vector2 minGrid = MapCreater.instance.allTerrainGrids[0, MapCreater.instance.mapGridSize.height - 1].transform.position;
        Vector2 maxGrid = MapCreater.instance.allTerrainGrids[MapCreater.instance.mapGridSize.width - 1, 0].transform.position;

        int x = (int)System.Math.Round((position.x - minGrid.x) / (maxGrid.x - minGrid.x) * (MapCreater.instance.mapGridSize.height - 1));
        int y = (int)System.Math.Round((position.y - minGrid.y) / (maxGrid.y - minGrid.y) * (MapCreater.instance.mapGridSize.width - 1));
        y = MapArray.instance.MazeY - 1 - y;

        x = MapArray.instance.MazeX - 1 - x;
        x = Mathf.Clamp(x, 0, MapArray.instance.MazeX - 1);
        y = Mathf.Clamp(y, 0, MapArray.instance.MazeY - 1);

        return new Vector2(x, y);
    }

    Vector3 GetPositionOfMap(int i, int j, bool needRoteXY = true)
    {
        if (needRoteXY)
        {
            print(i + "," + j);
            print("##############" + (MapArray.instance.MazeY - 1 - j) + "," + i);
            // Rotated cell (i, j) comes from terrain [MazeY - 1 - j, i]; with MazeY 24, (0, 23)
            // reads terrain [0, 0].
            TerrainGrid gird = MapCreater.instance.allTerrainGrids[MapArray.instance.MazeY - 1 - j, i];
            return gird.transform.position;
        }
        else
        {
            return MapCreater.instance.allTerrainGrids[i, j].transform.position;
        }
    }

    public void OrderMoveToTargetPosition(Vector3 position)
    {
        targetPosition = position;

        Vector2 startGrid = PositionToGridIndex(this.transform.position);
        xStart = (int)startGrid.x;
        yStart = (int)startGrid.y;

        Vector2 endGrid = PositionToGridIndex(targetPosition);
        xEnd = (int)endGrid.x;
        yEnd = (int)endGrid.y;

        // 停止寻路
        StopPathing();

        // The first move goes to the centre of the agent's current cell. Move waits until the
        // search has filled path.
        target = GetPositionOfMap((int)startGrid.x, (int)startGrid.y);

        //开始寻路
        StartCoroutine(Pathing());
    }

    void StopPathing()
    {
        StopCoroutine(Pathing());

        noroad = false;
        Path.Clear();
        target = Vector3.zero;
        openList.Clear();
        closeList.Clear();
        n = 0;
    }



    private void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            Debug.Log("Order To Move");
            OrderMoveToTargetPosition(CursorController.instance.currentWorldPos);
        }
        Move();
    }


    // 开始或者继续执行寻路
    IEnumerator Pathing()
    {
        InitMap();

        // Waits once, and then the loop runs the whole search in that frame with no further yield.
        yield return new WaitForEndOfFrame();

        while (!noroad)
        {
            Pathing_OneStep();
        }
    }



    /// <summary>
    /// 移动到目标
    /// </summary>
    void Move()
    {
        // 先 移动到目标点

        if (target != Vector3.zero && path.Count > 0)
        {
            // Keeps the agent's own z so that the arrival test below can succeed.
            target.z = transform.position.z;
            agent.transform.position = Vector3.MoveTowards(agent.transform.position, target, Time.deltaTime * speed);
            Debug.Log("Agent Moving");

            // MoveTowards returns the target exactly once it is within reach, so this equality
            // detects arrival.
            if (agent.transform.position == target) // 到达了目标节点
            {
                Debug.Log("Change Target");
                target = GetTarget(); // 获取下一个移动目的地
            }
        }
    }


    //初始化地图，建立自动地图数组和状态地图数组
    void InitMap()
    {
        MazeItem = MapArray.instance.MazeItem_Rote;
        #region 建立地图数组
        map = new Grids_3D[MapArray.instance.MazeX, MapArray.instance.MazeY];

        //对建立的地图数组实例化
        for (int i = 0; i < MapArray.instance.MazeX; i++)
        {
            for (int j = 0; j < MapArray.instance.MazeY; j++)
            {
                map[i, j] = new Grids_3D();
                map[i, j].x = i;  //标记成原始数组的坐标
                map[i, j].y = j;
                if (MazeItem[i, j] == 0)
                {
                    map[i, j].gridsType = Grids3DType.Normal;//可走
                }
                else
                {
                    map[i, j].gridsType = Grids3DType.Obstacle; //此点为障碍物
                }
            }
        }

        // The start and end types overwrite Normal or Obstacle, so the end cell is reachable even
        // when its grid value is 1.
        map[xStart, yStart].gridsType = Grids3DType.Start;   //此点为起始点这个点实现确定，其他为普通点或障碍点
        //开始寻找时确定H，G值即可
        map[xStart, yStart].H = ManHattan(xStart, yStart);

        map[xEnd, yEnd].gridsType = Grids3DType.End;   //此点为终结点
        #endregion
        // The start goes to closeList after its first expansion, so its G of 0 is never taken for
        // an unset cost.
        openList.Add(map[xStart, yStart]);   //openlist添加地图中的起始点
    }

    //生成预估值,计算H的值
    int ManHattan(int x, int y)
    {
        // Manhattan distance times 10, matching the step cost of 10. From (1, 1) to an end at (8,
        // 8) this gives (7 + 7) * 10 = 140.
        return (Mathf.Abs(x - xEnd) + Mathf.Abs(y - yEnd)) * 10;
    }

    //A星寻路算法核心1步
    void Pathing_OneStep()
    {
        if (openList.Count == 0)
        {
            noroad = true;
            return;
        }
        // The open list is sorted after each insertion using the Grids_3D comparison, and the
        // first entry is expanded.
        Grids_3D grids = (Grids_3D)openList[0];//cur 就是 當前点
        if (grids.gridsType == Grids3DType.End) //到达终点
        {
            ShowFatherNode(grids);
            noroad = true;
            return;
        }
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                if (i != 0 || j != 0)
                {
                    // Only the four edge neighbours pass, so every step adds sqrt(1) * 10 = 10 to
                    // G.
                    if (i == 0 && j != 0 || j == 0 && i != 0)//top,bottom,left,right
                    {
                        int newx = grids.x + i;   //横坐标
                        int newy = grids.y + j;   //纵坐标

                        // Skips cells that are off the grid, already closed, or obstacles; the
                        // bounds come from the same rotated array that sized map.
                        if (newx >= 0 && newx < MazeItem.GetLength(0) && newy >= 0 && newy < MazeItem.GetLength(1) && !closeList.Contains(map[newx, newy]) && map[newx, newy].gridsType != Grids3DType.Obstacle)
                        {
                            //计算周围节点的G值，这个周围节点的G值为当前点的G值再加周围节点与当前点的G值
                            int tempg = grids.G + (int)(Mathf.Sqrt(Mathf.Abs(i) + Mathf.Abs(j)) * 10);
                            //如果周围节点的G值为0或tempg小于周围节点的的G值,则G值=tempg
                            if (map[newx, newy].G == 0 || tempg < map[newx, newy].G)
                            {
                                map[newx, newy].G = tempg;    //G为起始点到当前点的距离
                                map[newx, newy].fatherMode = grids;  //设置父节点
                            }

                            map[newx, newy].H = ManHattan(newx, newy); //H为当前点到终结点的距离

                            map[newx, newy].F = map[newx, newy].G + map[newx, newy].H;   //总估价



                            if (!openList.Contains(map[newx, newy]))  //将周围节点加入到OpenList
                            {
                                openList.Add(map[newx, newy]);
                            }
                            openList.Sort();  //重新排序

                        }
                    }
                }
            }
        }
        // Closing the cell keeps it from being expanded again or re-entered.
        closeList.Add(grids);  //将当前节点加入到closeList
        openList.Remove(grids);//将当前节点从OpenList中移除
    }

    //找到终点
    void ShowFatherNode(Grids_3D grid)
    {
        // Follows parent links back from the end. The start has no parent and is not added, so
        // path runs from the destination back to the cell after the start.
        if (grid.fatherMode != null)
        {
            Vector3 pos = GetPositionOfMap(grid.x, grid.y, true);
            pos.z = transform.position.z;
            path.Add(pos);
            ShowFatherNode(grid.fatherMode);
        }
    }

    //目前的target是path列表中当前点的前一个点
    Vector3 GetTarget()
    {
        Vector3 t = agent.transform.position;
        if (path.Count > 0 && n < path.Count)
        {
            // Reads path from its last entry forward, which gives start-to-end order. With three
            // entries the calls return path[2], path[1], path[0], then Vector3.zero.
            t = path[path.Count - n - 1];
            n++;
            return t;
        }
        // Vector3.zero tells Move that there is no target left.
        return Vector3.zero;
    }
}
