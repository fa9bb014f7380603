/*
 * Renders one cell of a layered terrain map as a 3 x 3 block of sprite renderers, and keeps its
 * colliders, shadow and placed objects matched to the terrain it shows. Assigning model is the
 * main entry point. It stores the terrain index and effect, clears placed objects, then re-picks
 * the nine sprites of itself and of each non-empty neighbour. The sprites depend on how many of
 * the four orthogonal neighbours share the cell's terrain index, and on whether the diagonal cells
 * differ. UpdateSubGridByGridInfo applies the same tile rules to plain TerrainGridInfo data
 * without renderers. In map-editing mode, mouse callbacks paint the selected terrain into the
 * layer arrays held by MapCreater, which in turn runs the model setter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake must run before model is assigned, because the model setter, UpdateSubGrids and
/// CleanSubLayerObjects index subGrids, subLayerOccupiedFlags and subLayerObjects, which Awake
/// creates.
/// </summary>
public class TerrainGrid : GroundGrid
{
    #region 变量声明
    /// <summary>
    /// Backing value for effect. Writing the field directly skips the collider updates in the
    /// property setter, so code that changes the terrain effect at runtime should assign effect
    /// instead.
    /// </summary>
    [SerializeField]
    [SetProperty("effect")]
    TerrainEffect m_effect;
    ///<summary>
    ///地形模型数据
    ///</summary>
    TerrainInfo m_Model = new TerrainInfo();

    /// <summary>
    /// 当前Grid的阴影对象
    /// </summary>
    [SerializeField]
    GameObject m_Shadow;

    /// <summary>
    /// terrainSprite is copied from the assigned model and supplies the main, corner and per-cell
    /// sprites. subGrids below is indexed [a, b]: a is 0 on the x-1 side and 2 on the x+1 side, and
    /// b is 0 on the y-1 side and 2 on the y+1 side. Every tile rule in UpdateSubGrids relies on
    /// this orientation.
    /// </summary>
    [HideInInspector]
    public TerrainSprite terrainSprite;
    /// <summary>
    /// Grid对应的8个子Grid的SpriteRendere（geometry类型描边）
    /// </summary>
    public SpriteRenderer[,] subGrids;
    /// <summary>
    /// 挂8个子Grid的节点
    /// </summary>
    [SerializeField]
    Transform m_SubGridGroup;
    /// <summary>
    /// 主碰撞盒
    /// </summary>
    [SerializeField]
    BoxCollider2D m_BoxCollider;
    /// <summary>
    /// 针对Abyss和Mortal效果需要扩大绘制区域（8*8单位）进行碰撞检测的特殊碰撞盒
    /// </summary>
    [SerializeField]
    BoxCollider2D m_ExBoxCollider;
    /// <summary>
    /// 子层是否被占用的flag
    /// </summary>
    [HideInInspector]
    public bool[] subLayerOccupiedFlags;
    /// <summary>
    /// 地形上面可以放置对象的位置
    /// </summary>
    [HideInInspector]
    public Transform[] subLayerObjects;
    /// <summary>
    /// 当前Grid的图素类型下子Grid的数量
    /// </summary>
    private const int SUB_LAYER_COUNT = 1;
    #endregion

    #region 属性声明
    /// <summary>
    /// Assigning effect reconfigures both colliders from the new value. The collider settings are
    /// decided only here, so a later change to isInteractive or to PlayerAction.self.ignoreIceWall
    /// shows up only at the next assignment.
    /// </summary>
    public TerrainEffect effect
    {
        get
        {
            return m_effect;
        }
        set
        {
            m_effect = value;
            //碰撞盒的trigger的开关
            if (m_effect == TerrainEffect.Obstacle)
            {
                // Obstacle makes the main box a solid collider; every other effect leaves it a
                // trigger that reports overlaps without blocking.
                m_BoxCollider.isTrigger = false;
            }
            else
            {
                m_BoxCollider.isTrigger = true;
            }

            //扩展碰撞盒的开关
            if (m_effect == TerrainEffect.Abyss || m_effect == TerrainEffect.Mortal)
            {
                // The extended box is enabled only for Abyss or Mortal, and then only while the
                // inherited isInteractive is true. The `true &&` leaves the result equal to
                // isInteractive.
                m_ExBoxCollider.enabled = true && isInteractive;
            }
            else
            {
                m_ExBoxCollider.enabled = false;
            }

            //当前玩家是否无视冰堡垒伤害。
            if (PlayerAction.self != null && PlayerAction.self.ignoreIceWall && m_effect == TerrainEffect.Mortal)
            {
                // This check must stay after the trigger choice above. For a player with
                // ignoreIceWall set, it turns a Mortal cell's main box solid again, overriding the
                // trigger that the else branch just set. Moving it earlier would let the if/else
                // undo it.
                m_BoxCollider.isTrigger = false;
            }
        }
    }
    /// <summary>
    /// Copied from the model by the model setter. The rest of the class treats 0 as an empty cell:
    /// it is hidden, casts no shadow and is skipped by the neighbour redraw. With -1 and 8 the
    /// setter stops before any redraw.
    /// </summary>
    public int terrainIndex
    {
        get;
        set;
    }
    /// <summary>
    /// Only the setter is overridden. Showing or hiding toggles the 3 x 3 sub-grid group and the
    /// shadow together, so showing always turns the shadow on. The model setter follows each show
    /// with UpdateShadow, which turns the shadow back off where the tests do not pass.
    /// </summary>
    public override bool isShow
    {
        set
        {
            m_IsShow = value;
            m_SubGridGroup.gameObject.SetActive(m_IsShow);

            m_Shadow.SetActive(m_IsShow);
        }
    }
    /// <summary>
    /// 碰撞盒是否可交互
    /// </summary>
    public bool canInteractive
    {
        get
        {
            // Reports interactive only when the main box is enabled and the inherited
            // isInteractive is also true.
            return m_BoxCollider.enabled && isInteractive;
        }
        set
        {
            // The value is ANDed with isInteractive, so setting true on a non-interactive grid
            // still leaves the main box disabled.
            m_BoxCollider.enabled = value && isInteractive;
        }
    }

    /// <summary>
    /// Indices at or beyond the array length read as unoccupied instead of throwing. With
    /// SUB_LAYER_COUNT at 1, only index 0 holds a real flag.
    /// </summary>
    public bool GetSubLayerOccupiedFlag(int layerIndex)
    {
        if (layerIndex >= subLayerOccupiedFlags.Length)
        {
            return false;
        }
        return subLayerOccupiedFlags[layerIndex];
    }

    /// <summary>
    /// Writes past the end of the array are ignored without notice, matching the getter's bound
    /// check.
    /// </summary>
    public void SetSubLayerOccupiedFlag(int layerIndex, bool flag)
    {
        if (layerIndex >= subLayerOccupiedFlags.Length)
        {
            return;
        }
        subLayerOccupiedFlags[layerIndex] = flag;
    }

    #endregion

    void Awake()
    {
        subGrids = new SpriteRenderer[3, 3];
        // The child at hierarchy position i lands at [i / 3, i % 3]: child 5 goes to [1, 2] and
        // child 7 to [2, 1]. The order of children under m_SubGridGroup therefore fixes the
        // on-screen layout. With fewer than nine children, the remaining slots stay null.
        for (int i = 0; i < m_SubGridGroup.childCount; i++)
        {
            SpriteRenderer sr = m_SubGridGroup.GetChild(i).GetComponent<SpriteRenderer>();
            subGrids[i / 3, i % 3] = sr;
        }

        // Both arrays get SUB_LAYER_COUNT entries, which is 1, so each grid tracks a single placed
        // object in slot 0.
        subLayerOccupiedFlags = new bool[SUB_LAYER_COUNT];
        subLayerObjects = new Transform[SUB_LAYER_COUNT];
    }

    /// <summary>
    /// 刷新阴影
    /// </summary>
    public void UpdateShadow()
    {
        // Starts hidden, so any path that fails a test below leaves the shadow off, even if isShow
        // had just switched it on.
        m_Shadow.SetActive(false);

        // Empty cells never cast a shadow, and among non-empty cells only Mortal and Obstacle
        // effects are considered.
        if (terrainIndex != 0)
        {
            if (effect == TerrainEffect.Mortal || effect == TerrainEffect.Obstacle)
            {
                // The decision reads the sprite currently on sub-grid [2, 1], so it has to run
                // after the sprites are chosen. The model setter calls it only after the neighbour
                // redraw.
                string spriteName = subGrids[2, 1].sprite.name;
                string[] temp = spriteName.Split(new char[] { '_' });
                // The number is the text after the first underscore: a sprite named abc_17 gives
                // "17", which parses to 17, is in the list, and turns the shadow on. A second part
                // that is not a number leaves TryParse at 0, which is not listed, so the shadow
                // stays off.
                string mainSpriteName = temp[1];
                int mainSpriteIndex = 0;
                int.TryParse(mainSpriteName, out mainSpriteIndex);

                if (mainSpriteIndex == 17 || mainSpriteIndex == 1 || mainSpriteIndex == 2 || mainSpriteIndex == 3 ||
                    mainSpriteIndex == 21 || mainSpriteIndex == 22 || mainSpriteIndex == 23)
                {
                    m_Shadow.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// 设置Model的时候就执行的刷新流程
    /// </summary>
    public TerrainInfo model
    {
        get
        {
            return m_Model;
        }
        // Assigning a model redraws this cell and its 3 x 3 neighbourhood. The steps below run in
        // a fixed order that the neighbour redraw and the shadow test depend on.
        set
        {
            // Stored first, so the getter returns the new model even when the setter returns early
            // for -1 or 8.
            m_Model = value;
            TerrainGrid[,] allTerrainGrids = null;
            // Layers 0 and 1 each have their own grid array in MapCreater. Neighbours are looked
            // up only within the array that matches the model's layer, so the two layers join
            // their tiles independently.
            if (m_Model.layer == 0)
            {
                allTerrainGrids = MapCreater.instance.allTerrainGrids;
            }
            else if (m_Model.layer == 1)
            {
                allTerrainGrids = MapCreater.instance.allTerrainGrids_1;
            }

            // terrainSprite is copied before the bounds test, so a cell on the border also carries
            // the new sprite set while it stays hidden.
            terrainSprite = m_Model.terrainSprite;

            int x = this.location.x;
            int y = this.location.y;
            // All eight neighbours must lie inside the array. For a 10 x 10 array, x and y must
            // each be between 1 and 8. Cells on the outer ring take the else branch and are
            // hidden.
            if (x - 1 >= 0 && x + 1 < allTerrainGrids.GetLength(0) && y - 1 >= 0 && y + 1 < allTerrainGrids.GetLength(1))
            {
                // terrainIndex is written before the neighbour loop, so neighbours that compare
                // themselves against this cell see the new value when they pick their sprites.
                terrainIndex = m_Model.terrainIndex;
                // Assigned through the effect property, so both colliders follow the new terrain.
                effect = m_Model.effect;
                // An index of 0 hides the cell but carries on, so the neighbours are redrawn with
                // this cell now counted as different. The cell's own sprites are not refreshed,
                // because the loop below skips index 0.
                if (terrainIndex == 0)
                {
                    isShow = false;
                }
                else if (terrainIndex == -1 || terrainIndex == 8)
                {
                    // For -1 and 8 the index and effect are already stored, but visibility, placed
                    // objects, neighbour sprites and shadow stay as they were.
                    return;
                }
                else
                {
                    isShow = true;
                }

                //清除当前Grid上面的放置物
                CleanSubLayerObjects();

                // Visits the 3 x 3 block centred on this cell, itself included. Every non-empty
                // cell is redrawn, because a change here alters the neighbour counts or diagonals
                // of each of them.
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        // Each cell has its own try, so a failure on one, such as a null entry,
                        // does not stop the rest of the block from being redrawn.
                        try
                        {
                            TerrainGrid terrainGrid = allTerrainGrids[x + i, y + j];                            
                            if (terrainGrid.terrainIndex != 0)
                            {
                                // The neighbour itself is passed, so UpdateSubGrids draws that
                                // grid's renderers from that grid's terrainSprite, not from this
                                // cell's.
                                UpdateSubGrids(terrainGrid, allTerrainGrids);
                            }
                        }
                        catch { }
                    }
                }

                // In map editing, the neighbours' sprites have just changed, and each grid's
                // shadow depends on its own [2, 1] sprite, so all nine cells re-test their
                // shadows. Outside map editing, only this cell does.
                if (GameConfig.gameMode == GameMode.MapEditing)
                {
                    for (int i = -1; i <= 1; i++)
                    {
                        for (int j = -1; j <= 1; j++)
                        {
                            try
                            {
                                // Null entries in the block are skipped; any other error on one
                                // cell is caught without stopping the others.
                                if (allTerrainGrids[location.x + i, location.y + j] != null)
                                    allTerrainGrids[location.x + i, location.y + j].UpdateShadow();
                            }
                            catch { }
                        }
                    }
                }
                else
                {
                    UpdateShadow();
                }
            }
            else
            {
                // Cells on the outer ring of the array are always hidden, whatever the model
                // holds.
                isShow = false;
            }
        }
    }

    /// <param name="grid">依赖grid本身四周的其它grid</param>
    private void UpdateSubGrids(TerrainGrid grid, TerrainGrid[,] allTerrainGrids)
    {

        // Counts how many of the four orthogonal neighbours (x+1, x-1, y+1, y-1) share grid's
        // terrain index. The count, from 0 to 4, picks the switch case, and which neighbours
        // matched picks the branch inside that case.
        int heightDragonCount = 0;//四周与自身地形相同的格子数量

        // Works only on grid, never on this: it reads grid's location, renderers and
        // terrainSprite. The model setter passes each cell of its 3 x 3 block in turn.
        int x = grid.location.x;
        int y = grid.location.y;
        // Any exception ends the update without notice and keeps whatever sprites were already
        // assigned. Examples are a neighbour index past the array edge when grid lies on the outer
        // ring, or a null renderer.
        try
        {
            //看四周的grid的地形类型是否跟自己相同，相同则置为1，这样就可以得知需要那几张高龙格子的图了
            if (allTerrainGrids[x + 1, y].terrainIndex == grid.terrainIndex) heightDragonCount++;
            if (allTerrainGrids[x - 1, y].terrainIndex == grid.terrainIndex) heightDragonCount++;
            if (allTerrainGrids[x, y + 1].terrainIndex == grid.terrainIndex) heightDragonCount++;
            if (allTerrainGrids[x, y - 1].terrainIndex == grid.terrainIndex) heightDragonCount++;

            // Corner sprites follow the same sides as subGrids: cornerSprites[0] sits at [0, 0],
            // [1] at [0, 2], [2] at [2, 0] and [3] at [2, 2]. Each is used only when the diagonal
            // neighbour on that side has a different terrain index.
            switch (heightDragonCount)
            {
                case 0://地形为孤立状态，四周没有相同类型的地形
                    {
                        //使用main图填充即可
                        for (int i = 0; i < 3; i++)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                // An isolated cell shows the full 3 x 3 main set unchanged.
                                grid.subGrids[i, j].sprite = grid.terrainSprite.mainSprites[i, j];
                            }
                        }
                    }
                    break;
                // With exactly one match, exactly one branch below runs. Each branch copies two
                // rows or columns from the main set, then duplicates the middle one over the edge
                // facing the match, so that edge continues toward the neighbour instead of closing
                // the shape.
                case 1://有且只有1个相邻grid是相同地形
                    {
                        if (allTerrainGrids[x, y + 1].terrainIndex == grid.terrainIndex)
                        {
                            //[up] Main图
                            for (int i = 0; i < 3; i++)
                            {
                                for (int j = 0; j < 2; j++)
                                {
                                    grid.subGrids[i, j].sprite = grid.terrainSprite.mainSprites[i, j];
                                }
                            }
                            //[down] 第2排图片使用第1排对应列的图片
                            for (int x_ = 0; x_ < 3; x_++)
                            {
                                // Must run after the loop above, because it copies sprites that
                                // loop just set: for each a, [a, 2] takes the sprite now on [a,
                                // 1].
                                grid.subGrids[x_, 2].sprite = grid.subGrids[x_, 1].sprite;
                            }
                        }
                        else if (allTerrainGrids[x, y - 1].terrainIndex == grid.terrainIndex)
                        {
                            //[down] Main图
                            for (int i = 0; i < 3; i++)
                            {
                                for (int j = 1; j < 3; j++)
                                {
                                    grid.subGrids[i, j].sprite = grid.terrainSprite.mainSprites[i, j];
                                }
                            }

                            //[up]第1排图片使用第2排对应列的图片
                            for (int x_ = 0; x_ < 3; x_++)
                            {
                                // For each a, [a, 0] takes the sprite just written to [a, 1].
                                grid.subGrids[x_, 0].sprite = grid.subGrids[x_, 1].sprite;
                            }
                        }
                        else if (allTerrainGrids[x + 1, y].terrainIndex == grid.terrainIndex)
                        {
                            //[Left]Main图
                            for (int i = 0; i < 2; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    grid.subGrids[i, j].sprite = grid.terrainSprite.mainSprites[i, j];
                                }
                            }

                            //[Right]第2列图片使用第1列对应行的图片
                            for (int z_ = 0; z_ < 3; z_++)
                            {
                                // For each b, [2, b] takes the sprite just written to [1, b].
                                grid.subGrids[2, z_].sprite = grid.subGrids[1, z_].sprite;
                            }
                        }
                        else if (allTerrainGrids[x - 1, y].terrainIndex == grid.terrainIndex)
                        {
                            //[Right]Main图
                            for (int i = 1; i < 3; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    grid.subGrids[i, j].sprite = grid.terrainSprite.mainSprites[i, j];
                                }
                            }

                            //[Left]第1列图片使用第2列对应行的图片
                            for (int z_ = 0; z_ < 3; z_++)
                            {
                                // For each b, [0, b] takes the sprite just written to [1, b].
                                grid.subGrids[0, z_].sprite = grid.subGrids[1, z_].sprite;
                            }

                        }

                    }
                    break;
                // The six branches cover every pair of the four neighbours, so with exactly two
                // matches one branch runs. Opposite pairs form a straight strip. Adjacent pairs
                // form an L whose inner corner gets a corner sprite when the diagonal between the
                // two matches is different.
                case 2:
                    {
                        // Matches at y-1 and y+1 give a strip along y. Column 0 repeats main [0,
                        // 1], column 1 takes GetVerRandomSprite per cell, and column 2 takes
                        // GetHorRandomSprite per cell.
                        if (allTerrainGrids[x, y - 1].terrainIndex == grid.terrainIndex && allTerrainGrids[x, y + 1].terrainIndex == grid.terrainIndex)
                        {
                            //左侧列全填充 左Median图的第2个图片
                            for (int j = 0; j < 3; j++)
                            {
                                grid.subGrids[0, j].sprite = grid.terrainSprite.mainSprites[0, 1];
                            }

                            //中间列1,2行填充随机ForMedian图
                            for (int j = 0; j < 3; j++)
                            {
                                grid.subGrids[1, j].sprite = grid.terrainSprite.GetVerRandomSprite();
                            }

                            //接着右侧列全填充 右Median图
                            for (int j = 0; j < 3; j++)
                            {
                                grid.subGrids[2, j].sprite = grid.terrainSprite.GetHorRandomSprite();
                            }
                        }
                        else if (allTerrainGrids[x, y + 1].terrainIndex == grid.terrainIndex && allTerrainGrids[x + 1, y].terrainIndex == grid.terrainIndex)
                        {
                            //[1][1],[1][2],[2][1],[2][2]
                            for (int i = 1; i < 3; i++)
                            {
                                // Matches at y+1 and x+1. The four cells toward them take
                                // GetVerRandomSprite, the y-1 row and x-1 column take main edge
                                // sprites, and [2, 2] becomes cornerSprites[3] when the x+1, y+1
                                // diagonal differs. Otherwise [2, 2] keeps its fill.
                                for (int j = 1; j < 3; j++)
                                {
                                    grid.subGrids[i, j].sprite = grid.terrainSprite.GetVerRandomSprite();
                                }
                            }

                            //左列全填充  上Median图的第一张
                            grid.subGrids[0, 0].sprite = grid.terrainSprite.mainSprites[0, 0];

                            //[0][1],右上角图片使用第一张上median图的第2张图片

                            //[0][2],[1][0],[2][0]均使用上Median图的第2张图片

                            grid.subGrids[0, 1].sprite = grid.terrainSprite.mainSprites[0, 1];
                            grid.subGrids[0, 2].sprite = grid.terrainSprite.mainSprites[0, 1];
                            grid.subGrids[1, 0].sprite = grid.terrainSprite.mainSprites[1, 0];
                            grid.subGrids[2, 0].sprite = grid.terrainSprite.mainSprites[1, 0];
                            //如果不是同类型（特指角落的那块，如果右边下面也为同类型则自然不会需要角落）
                            if (allTerrainGrids[x + 1, y + 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[2, 2].sprite = grid.terrainSprite.cornerSprites[3];
                            }
                        }
                        else if (allTerrainGrids[x, y - 1].terrainIndex == grid.terrainIndex && allTerrainGrids[x + 1, y].terrainIndex == grid.terrainIndex)
                        {
                            //[1][1],[1][0],[2][1],[2][0]
                            for (int i = 1; i < 3; i++)
                            {
                                // Matches at y-1 and x+1 mirror the previous branch. The fill
                                // covers [1..2, 0..1], the y+1 row and x-1 column take main
                                // sprites, and the inner corner [2, 0] becomes cornerSprites[2]
                                // when the x+1, y-1 diagonal differs.
                                for (int j = 0; j < 2; j++)
                                {
                                    grid.subGrids[i, j].sprite = grid.terrainSprite.GetVerRandomSprite();
                                }
                            }

                            //左列全填充 下Median图的第1张
                            //中间列[0][1]使用下Median图的第2张图片
                            grid.subGrids[0, 0].sprite = grid.terrainSprite.mainSprites[0, 1];
                            grid.subGrids[0, 1].sprite = grid.terrainSprite.mainSprites[0, 1];
                            //[0][2]使用下Median图的第3张，[1][2],[2][2]使用下Median图的第4张
                            grid.subGrids[0, 2].sprite = grid.terrainSprite.mainSprites[0, 2];
                            grid.subGrids[1, 2].sprite = grid.terrainSprite.mainSprites[1, 2];
                            grid.subGrids[2, 2].sprite = grid.terrainSprite.mainSprites[1, 2];
                            //右下角满足条件，使用右下角图片对应的Sprite
                            if (allTerrainGrids[x + 1, y - 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[2, 0].sprite = grid.terrainSprite.cornerSprites[2];
                            }

                        }
                        else if (allTerrainGrids[x - 1, y].terrainIndex == grid.terrainIndex && allTerrainGrids[x + 1, y].terrainIndex == grid.terrainIndex)
                        {
                            //第1行全填充 左Median图的第1个图片
                            for (int i = 0; i < 3; i++)
                            {
                                // Matches at x-1 and x+1 give a strip along x. Row 0 repeats main
                                // [1, 0], row 1 takes GetVerRandomSprite per cell, and row 2
                                // repeats main [1, 2].
                                grid.subGrids[i, 0].sprite = grid.terrainSprite.mainSprites[1, 0];
                            }

                            //第2行全填充 ForMedian随机图片
                            for (int i = 0; i < 3; i++)
                            {
                                grid.subGrids[i, 1].sprite = grid.terrainSprite.GetVerRandomSprite();
                            }
                            //第3行全填充 右Median图的第1个图片
                            for (int i = 0; i < 3; i++)
                            {
                                grid.subGrids[i, 2].sprite = grid.terrainSprite.mainSprites[1, 2];
                            }
                        }
                        else if (allTerrainGrids[x - 1, y].terrainIndex == grid.terrainIndex && allTerrainGrids[x, y + 1].terrainIndex == grid.terrainIndex)
                        {
                            //[0][1],[0][2],[1][1],[1][2]
                            for (int i = 0; i < 2; i++)
                            {
                                // Matches at x-1 and y+1. The loop first fills columns 0 and 1
                                // entirely. Row 0 is then overwritten with main sprites, column 2
                                // takes main [2, 0] plus two GetHorRandomSprite cells, and [0, 2]
                                // becomes cornerSprites[1] when the x-1, y+1 diagonal differs.
                                for (int j = 0; j < 3; j++)
                                {
                                    grid.subGrids[i, j].sprite = grid.terrainSprite.GetVerRandomSprite();
                                }
                            }

                            ////左上角[0][0],[1][0]使用左Median图的第1张
                            grid.subGrids[0, 0].sprite = grid.terrainSprite.mainSprites[1, 0];
                            grid.subGrids[1, 0].sprite = grid.terrainSprite.mainSprites[1, 0];
                            //上中间[2][0]使用上Median图的第1张
                            grid.subGrids[2, 0].sprite = grid.terrainSprite.mainSprites[2, 0];
                            //[2][1],[2][2]使用右Median图的第1张
                            grid.subGrids[2, 1].sprite = grid.terrainSprite.GetHorRandomSprite();
                            grid.subGrids[2, 2].sprite = grid.terrainSprite.GetHorRandomSprite();
                            //满足条件[0][2]使用右上角图片对应的sprite
                            if (allTerrainGrids[x - 1, y + 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[0, 2].sprite = grid.terrainSprite.cornerSprites[1];
                            }
                        }
                        else if (allTerrainGrids[x, y - 1].terrainIndex == grid.terrainIndex && allTerrainGrids[x - 1, y].terrainIndex == grid.terrainIndex)
                        {
                            //[0][0],[0][1],[1][0],[1][1]
                            for (int i = 0; i < 2; i++)
                            {
                                // Matches at y-1 and x-1. The fill covers [0..1, 0..1], row 2
                                // takes main [1, 2] twice and main [2, 2], [2, 0] and [2, 1] take
                                // GetHorRandomSprite, and [0, 0] becomes cornerSprites[0] when the
                                // x-1, y-1 diagonal differs.
                                for (int j = 0; j < 2; j++)
                                {
                                    grid.subGrids[i, j].sprite = grid.terrainSprite.GetVerRandomSprite();
                                }
                            }
                            //[0][2]是左Median图的第1张，[1][2]是下Median图的第2张，[2][2]是下Median图的第1张
                            grid.subGrids[0, 2].sprite = grid.terrainSprite.mainSprites[1, 2];
                            grid.subGrids[1, 2].sprite = grid.terrainSprite.mainSprites[1, 2];
                            grid.subGrids[2, 2].sprite = grid.terrainSprite.mainSprites[2, 2];
                            //[2][0],[2][1]使用右Median图的第1张
                            grid.subGrids[2, 0].sprite = grid.terrainSprite.GetHorRandomSprite();
                            grid.subGrids[2, 1].sprite = grid.terrainSprite.GetHorRandomSprite();
                            //满足条件，左下角的位置取左下角图片的sprite
                            if (allTerrainGrids[x - 1, y - 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[0, 0].sprite = grid.terrainSprite.cornerSprites[0];
                            }
                        }
                    }
                    break;
                // The four tests are separate ifs, but with exactly three matches only the test
                // naming those three can hold, so one block runs. Each block fills all nine cells
                // from GetVerRandomSprite, overwrites the edge facing the unmatched side, then
                // sets up to two corner sprites on the far side.
                case 3:
                    {
                        //判断是三个方向是否连成一线
                        //例：右，下，上。即[2][0]，[2][1]，[2][2]三个格子是一样的地形
                        //随机地选择一种图填充，[0][0]，[0][1]，[0][2]使用下median图的第一个图片
                        if (allTerrainGrids[x, y - 1].terrainIndex == grid.terrainIndex
                            && allTerrainGrids[x, y + 1].terrainIndex == grid.terrainIndex
                            && allTerrainGrids[x + 1, y].terrainIndex == grid.terrainIndex)
                        {
                            // Unmatched side is x-1: column 0 takes main [0, 1], and corners [2,
                            // 0] and [2, 2] depend on the two x+1 diagonals.
                            foreach (SpriteRenderer sr in grid.subGrids)
                            {
                                sr.sprite = grid.terrainSprite.GetVerRandomSprite();
                            }
                            for (int i = 0; i < 3; i++)
                            {
                                grid.subGrids[0, i].sprite = grid.terrainSprite.mainSprites[0, 1];
                            }

                            //满足左上角条件，使用左上角的图片
                            if (allTerrainGrids[x + 1, y - 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[2, 0].sprite = grid.terrainSprite.cornerSprites[2];
                            }
                            //满足左下角条件，使用左下角图片
                            if (allTerrainGrids[x + 1, y + 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[2, 2].sprite = grid.terrainSprite.cornerSprites[3];
                            }

                        }

                        //右，下，左
                        //随机地选择一种图填充，[0][2]，[1][2]，[2][2]使用上Median图的第一个图片
                        if (allTerrainGrids[x - 1, y].terrainIndex == grid.terrainIndex
                            && allTerrainGrids[x, y + 1].terrainIndex == grid.terrainIndex
                            && allTerrainGrids[x + 1, y].terrainIndex == grid.terrainIndex)
                        {
                            // Unmatched side is y-1: row 0 takes main [1, 0], and corners [0, 2]
                            // and [2, 2] depend on the two y+1 diagonals.
                            foreach (SpriteRenderer sr in grid.subGrids)
                            {
                                sr.sprite = grid.terrainSprite.GetVerRandomSprite();
                            }
                            for (int i = 0; i < 3; i++)
                            {
                                grid.subGrids[i, 0].sprite = grid.terrainSprite.mainSprites[1, 0];
                            }
                            //满足右上角条件，使用右上角的图片
                            if (allTerrainGrids[x - 1, y + 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[0, 2].sprite = grid.terrainSprite.cornerSprites[1];
                            }
                            //满足左上角条件，使用左上角的图片
                            if (allTerrainGrids[x + 1, y + 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[2, 2].sprite = grid.terrainSprite.cornerSprites[3];
                            }

                        }

                        //右，上，左
                        //随机地选择一种图填充，[0][0]，[1][0]，[2][0]使用下Median图的第一个图片
                        if (allTerrainGrids[x - 1, y].terrainIndex == grid.terrainIndex
                            && allTerrainGrids[x, y - 1].terrainIndex == grid.terrainIndex
                            && allTerrainGrids[x + 1, y].terrainIndex == grid.terrainIndex)
                        {
                            // Unmatched side is y+1: row 2 takes main [1, 2], and corners [0, 0]
                            // and [2, 0] depend on the two y-1 diagonals.
                            foreach (SpriteRenderer sr in grid.subGrids)
                            {
                                sr.sprite = grid.terrainSprite.GetVerRandomSprite();
                            }

                            for (int i = 0; i < 3; i++)
                            {
                                grid.subGrids[i, 2].sprite = grid.terrainSprite.mainSprites[1, 2];
                            }
                            //满足左上角条件，使用左上角的图片
                            if (allTerrainGrids[x - 1, y - 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[0, 0].sprite = grid.terrainSprite.cornerSprites[0];
                            }
                            //满足右上角条件，使用右上角的图片
                            if (allTerrainGrids[x + 1, y - 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[2, 0].sprite = grid.terrainSprite.cornerSprites[2];
                            }

                        }

                        //上 左 下
                        //随机地选择一种图填充，[0][0]，[0][1]，[0][2]使用左Median图的第一个图片
                        if (allTerrainGrids[x, y - 1].terrainIndex == grid.terrainIndex
                            && allTerrainGrids[x - 1, y].terrainIndex == grid.terrainIndex
                            && allTerrainGrids[x, y + 1].terrainIndex == grid.terrainIndex)
                        {
                            // Unmatched side is x+1: column 2 is refilled per cell from
                            // GetHorRandomSprite rather than from a main sprite, and corners [0,
                            // 0] and [0, 2] depend on the two x-1 diagonals.
                            foreach (SpriteRenderer sr in grid.subGrids)
                            {
                                sr.sprite = grid.terrainSprite.GetVerRandomSprite();
                            }

                            for (int i = 0; i < 3; i++)
                            {
                                grid.subGrids[2, i].sprite = grid.terrainSprite.GetHorRandomSprite();
                            }
                            //满足左上角条件，使用左上角的图片
                            if (allTerrainGrids[x - 1, y - 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[0, 0].sprite = grid.terrainSprite.cornerSprites[0];
                            }
                            //满足左下角条件，使用左下角图片
                            if (allTerrainGrids[x - 1, y + 1].terrainIndex != grid.terrainIndex)
                            {
                                grid.subGrids[0, 2].sprite = grid.terrainSprite.cornerSprites[1];
                            }
                        }
                    }
                    break;
                // Matched on all four sides: a full fill, then each corner is checked on its own.
                // Example: if only the x-1, y+1 diagonal differs, [0, 2] gets cornerSprites[1] and
                // the other eight cells keep their fill.
                case 4:
                    {

                        // foreach over the two-dimensional array visits all nine renderers, each
                        // getting its own GetVerRandomSprite call.
                        foreach (SpriteRenderer sr in grid.subGrids)
                        {
                            sr.sprite = grid.terrainSprite.GetVerRandomSprite();
                        }

                        //满足左上角条件，使用左上角的图片
                        if (allTerrainGrids[x - 1, y - 1].terrainIndex != grid.terrainIndex)
                        {
                            grid.subGrids[0, 0].sprite = grid.terrainSprite.cornerSprites[0];
                        }
                        //满足左下角条件，使用左下角图片
                        if (allTerrainGrids[x - 1, y + 1].terrainIndex != grid.terrainIndex)
                        {
                            grid.subGrids[0, 2].sprite = grid.terrainSprite.cornerSprites[1];
                        }
                        //满足右上角条件，使用右上角的图片
                        if (allTerrainGrids[x + 1, y - 1].terrainIndex != grid.terrainIndex)
                        {
                            grid.subGrids[2, 0].sprite = grid.terrainSprite.cornerSprites[2];
                        }
                        //满足右下角条件，使用右下角图片
                        if (allTerrainGrids[x + 1, y + 1].terrainIndex != grid.terrainIndex)
                        {
                            grid.subGrids[2, 2].sprite = grid.terrainSprite.cornerSprites[3];
                        }
                    }
                    break;
            }

        }
        catch { }
    }

    /// <summary>
    /// Static twin of UpdateSubGrids for data without renderers. It uses the same neighbour count,
    /// branch order and sprite choices, writes into gridInfo.subGridSprites, and stores the
    /// terrain's effect on gridInfo. gridInfo is passed by ref, so these writes reach the caller's
    /// variable. Unlike the model setter, it neither skips index 0 nor checks bounds beforehand.
    /// </summary>
    public static void UpdateSubGridByGridInfo(ref TerrainGridInfo gridInfo, TerrainGridInfo[,] allTerrainGridInfos)
    {
        int heightDragonCount = 0;//四周与自身地形相同的格子数量

        int x = gridInfo.location.x;
        int y = gridInfo.location.y;

        // Reset before the try, so if the lookup below throws, the info holds None rather than an
        // earlier effect.
        gridInfo.effect = TerrainEffect.None;

        // As in UpdateSubGrids, any exception ends the work without notice, and sprites written so
        // far stay in subGridSprites.
        try
        {
            //看四周的grid的地形类型是否跟自己相同，相同则置为1，这样就可以得知需要那几张高龙格子的图了
            if (allTerrainGridInfos[x + 1, y].terrainIndex == gridInfo.terrainIndex) heightDragonCount++;
            if (allTerrainGridInfos[x - 1, y].terrainIndex == gridInfo.terrainIndex) heightDragonCount++;
            if (allTerrainGridInfos[x, y + 1].terrainIndex == gridInfo.terrainIndex) heightDragonCount++;
            if (allTerrainGridInfos[x, y - 1].terrainIndex == gridInfo.terrainIndex) heightDragonCount++;

            // The sprite set and effect come from TerrainPicker.allTerrains, looked up by the
            // info's terrainIndex, rather than from anything stored on the info.
            var terrainInfo = TerrainPicker.allTerrains[gridInfo.terrainIndex];
            var terrainSprite = terrainInfo.terrainSprite;

            // Stored before the switch, so the effect survives even if a later sprite write
            // throws.
            gridInfo.effect = terrainInfo.effect;

            switch (heightDragonCount)
            {
                case 0://地形为孤立状态，四周没有相同类型的地形
                    {
                        //使用main图填充即可
                        for (int i = 0; i < 3; i++)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                // Writes into the existing subGridSprites array, so it must
                                // already have 3 x 3 slots before this call.
                                gridInfo.subGridSprites[i, j] = terrainSprite.mainSprites[i, j];
                            }
                        }
                    }
                    break;
                case 1://有且只有1个相邻grid是相同地形
                    {
                        if (allTerrainGridInfos[x, y + 1].terrainIndex == gridInfo.terrainIndex)
                        {
                            //[up] Main图
                            for (int i = 0; i < 3; i++)
                            {
                                for (int j = 0; j < 2; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.mainSprites[i, j];
                                }
                            }
                            //[down] 第2排图片使用第1排对应列的图片
                            for (int x_ = 0; x_ < 3; x_++)
                            {
                                // Reads [a, 1] just written above, exactly as the renderer version
                                // does.
                                gridInfo.subGridSprites[x_, 2] = gridInfo.subGridSprites[x_, 1];
                            }
                        }
                        else if (allTerrainGridInfos[x, y - 1].terrainIndex == gridInfo.terrainIndex)
                        {
                            //[down] Main图
                            for (int i = 0; i < 3; i++)
                            {
                                for (int j = 1; j < 3; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.mainSprites[i, j];
                                }
                            }

                            //[up]第1排图片使用第2排对应列的图片
                            for (int x_ = 0; x_ < 3; x_++)
                            {
                                gridInfo.subGridSprites[x_, 0] = gridInfo.subGridSprites[x_, 1];
                            }
                        }
                        else if (allTerrainGridInfos[x + 1, y].terrainIndex == gridInfo.terrainIndex)
                        {
                            //[Left]Main图
                            for (int i = 0; i < 2; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.mainSprites[i, j];
                                }
                            }

                            //[Right]第2列图片使用第1列对应行的图片
                            for (int z_ = 0; z_ < 3; z_++)
                            {
                                gridInfo.subGridSprites[2, z_] = gridInfo.subGridSprites[1, z_];
                            }
                        }
                        else if (allTerrainGridInfos[x - 1, y].terrainIndex == gridInfo.terrainIndex)
                        {
                            //[Right]Main图
                            for (int i = 1; i < 3; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.mainSprites[i, j];
                                }
                            }

                            //[Left]第1列图片使用第2列对应行的图片
                            for (int z_ = 0; z_ < 3; z_++)
                            {
                                gridInfo.subGridSprites[0, z_] = gridInfo.subGridSprites[1, z_];
                            }

                        }

                    }
                    break;
                case 2:
                    {
                        // Same branch order and sprite picks as UpdateSubGrids. A tile rule
                        // changed in one method needs the same change in the other, or renderer
                        // results and data results will differ.
                        if (allTerrainGridInfos[x, y - 1].terrainIndex == gridInfo.terrainIndex && allTerrainGridInfos[x, y + 1].terrainIndex == gridInfo.terrainIndex)
                        {
                            //左侧列全填充 左Median图的第2个图片
                            for (int j = 0; j < 3; j++)
                            {
                                gridInfo.subGridSprites[0, j] = terrainSprite.mainSprites[0, 1];
                            }

                            //中间列1,2行填充随机ForMedian图
                            for (int j = 0; j < 3; j++)
                            {
                                gridInfo.subGridSprites[1, j] = terrainSprite.GetVerRandomSprite();
                            }

                            //接着右侧列全填充 右Median图
                            for (int j = 0; j < 3; j++)
                            {
                                gridInfo.subGridSprites[2, j] = terrainSprite.GetHorRandomSprite();
                            }
                        }
                        else if (allTerrainGridInfos[x, y + 1].terrainIndex == gridInfo.terrainIndex && allTerrainGridInfos[x + 1, y].terrainIndex == gridInfo.terrainIndex)
                        {
                            //[1][1],[1][2],[2][1],[2][2]
                            for (int i = 1; i < 3; i++)
                            {
                                for (int j = 1; j < 3; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.GetVerRandomSprite();
                                }
                            }

                            //左列全填充  上Median图的第一张
                            gridInfo.subGridSprites[0, 0] = terrainSprite.mainSprites[0, 0];

                            //[0][1],右上角图片使用第一张上median图的第2张图片

                            //[0][2],[1][0],[2][0]均使用上Median图的第2张图片

                            gridInfo.subGridSprites[0, 1] = terrainSprite.mainSprites[0, 1];
                            gridInfo.subGridSprites[0, 2] = terrainSprite.mainSprites[0, 1];
                            gridInfo.subGridSprites[1, 0] = terrainSprite.mainSprites[1, 0];
                            gridInfo.subGridSprites[2, 0] = terrainSprite.mainSprites[1, 0];
                            //如果不是同类型（特指角落的那块，如果右边下面也为同类型则自然不会需要角落）
                            if (allTerrainGridInfos[x + 1, y + 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[2, 2] = terrainSprite.cornerSprites[3];
                            }
                        }
                        else if (allTerrainGridInfos[x, y - 1].terrainIndex == gridInfo.terrainIndex && allTerrainGridInfos[x + 1, y].terrainIndex == gridInfo.terrainIndex)
                        {
                            //[1][1],[1][0],[2][1],[2][0]
                            for (int i = 1; i < 3; i++)
                            {
                                for (int j = 0; j < 2; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.GetVerRandomSprite();
                                }
                            }

                            //左列全填充 下Median图的第1张
                            //中间列[0][1]使用下Median图的第2张图片
                            gridInfo.subGridSprites[0, 0] = terrainSprite.mainSprites[0, 1];
                            gridInfo.subGridSprites[0, 1] = terrainSprite.mainSprites[0, 1];
                            //[0][2]使用下Median图的第3张，[1][2],[2][2]使用下Median图的第4张
                            gridInfo.subGridSprites[0, 2] = terrainSprite.mainSprites[0, 2];
                            gridInfo.subGridSprites[1, 2] = terrainSprite.mainSprites[1, 2];
                            gridInfo.subGridSprites[2, 2] = terrainSprite.mainSprites[1, 2];
                            //右下角满足条件，使用右下角图片对应的Sprite
                            if (allTerrainGridInfos[x + 1, y - 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[2, 0] = terrainSprite.cornerSprites[2];
                            }

                        }
                        else if (allTerrainGridInfos[x - 1, y].terrainIndex == gridInfo.terrainIndex && allTerrainGridInfos[x + 1, y].terrainIndex == gridInfo.terrainIndex)
                        {
                            //第1行全填充 左Median图的第1个图片
                            for (int i = 0; i < 3; i++)
                            {
                                gridInfo.subGridSprites[i, 0] = terrainSprite.mainSprites[1, 0];
                            }

                            //第2行全填充 ForMedian随机图片
                            for (int i = 0; i < 3; i++)
                            {
                                gridInfo.subGridSprites[i, 1] = terrainSprite.GetVerRandomSprite();
                            }
                            //第3行全填充 右Median图的第1个图片
                            for (int i = 0; i < 3; i++)
                            {
                                gridInfo.subGridSprites[i, 2] = terrainSprite.mainSprites[1, 2];
                            }
                        }
                        else if (allTerrainGridInfos[x - 1, y].terrainIndex == gridInfo.terrainIndex && allTerrainGridInfos[x, y + 1].terrainIndex == gridInfo.terrainIndex)
                        {
                            //[0][1],[0][2],[1][1],[1][2]
                            for (int i = 0; i < 2; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.GetVerRandomSprite();
                                }
                            }

                            ////左上角[0][0],[1][0]使用左Median图的第1张
                            gridInfo.subGridSprites[0, 0] = terrainSprite.mainSprites[1, 0];
                            gridInfo.subGridSprites[1, 0] = terrainSprite.mainSprites[1, 0];
                            //上中间[2][0]使用上Median图的第1张
                            gridInfo.subGridSprites[2, 0] = terrainSprite.mainSprites[2, 0];
                            //[2][1],[2][2]使用右Median图的第1张
                            gridInfo.subGridSprites[2, 1] = terrainSprite.GetHorRandomSprite();
                            gridInfo.subGridSprites[2, 2] = terrainSprite.GetHorRandomSprite();
                            //满足条件[0][2]使用右上角图片对应的sprite
                            if (allTerrainGridInfos[x - 1, y + 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[0, 2] = terrainSprite.cornerSprites[1];
                            }
                        }
                        else if (allTerrainGridInfos[x, y - 1].terrainIndex == gridInfo.terrainIndex && allTerrainGridInfos[x - 1, y].terrainIndex == gridInfo.terrainIndex)
                        {
                            //[0][0],[0][1],[1][0],[1][1]
                            for (int i = 0; i < 2; i++)
                            {
                                for (int j = 0; j < 2; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.GetVerRandomSprite();
                                }
                            }
                            //[0][2]是左Median图的第1张，[1][2]是下Median图的第2张，[2][2]是下Median图的第1张
                            gridInfo.subGridSprites[0, 2] = terrainSprite.mainSprites[1, 2];
                            gridInfo.subGridSprites[1, 2] = terrainSprite.mainSprites[1, 2];
                            gridInfo.subGridSprites[2, 2] = terrainSprite.mainSprites[2, 2];
                            //[2][0],[2][1]使用右Median图的第1张
                            gridInfo.subGridSprites[2, 0] = terrainSprite.GetHorRandomSprite();
                            gridInfo.subGridSprites[2, 1] = terrainSprite.GetHorRandomSprite();
                            //满足条件，左下角的位置取左下角图片的sprite
                            if (allTerrainGridInfos[x - 1, y - 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[0, 0] = terrainSprite.cornerSprites[0];
                            }
                        }
                    }
                    break;
                case 3:
                    {
                        //判断是三个方向是否连成一线
                        //例：右，下，上。即[2][0]，[2][1]，[2][2]三个格子是一样的地形
                        //随机地选择一种图填充，[0][0]，[0][1]，[0][2]使用下median图的第一个图片
                        if (allTerrainGridInfos[x, y - 1].terrainIndex == gridInfo.terrainIndex
                            && allTerrainGridInfos[x, y + 1].terrainIndex == gridInfo.terrainIndex
                            && allTerrainGridInfos[x + 1, y].terrainIndex == gridInfo.terrainIndex)
                        {
                            // Nested loops take the place of the foreach over renderers; all nine
                            // cells get the same kind of fill.
                            for (int i = 0; i < 3; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.GetVerRandomSprite();
                                }
                            }
                            for (int i = 0; i < 3; i++)
                            {
                                gridInfo.subGridSprites[0, i] = terrainSprite.mainSprites[0, 1];
                            }

                            //满足左上角条件，使用左上角的图片
                            if (allTerrainGridInfos[x + 1, y - 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[2, 0] = terrainSprite.cornerSprites[2];
                            }
                            //满足左下角条件，使用左下角图片
                            if (allTerrainGridInfos[x + 1, y + 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[2, 2] = terrainSprite.cornerSprites[3];
                            }

                        }

                        //右，下，左
                        //随机地选择一种图填充，[0][2]，[1][2]，[2][2]使用上Median图的第一个图片
                        if (allTerrainGridInfos[x - 1, y].terrainIndex == gridInfo.terrainIndex
                            && allTerrainGridInfos[x, y + 1].terrainIndex == gridInfo.terrainIndex
                            && allTerrainGridInfos[x + 1, y].terrainIndex == gridInfo.terrainIndex)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.GetVerRandomSprite();
                                }
                            }
                            for (int i = 0; i < 3; i++)
                            {
                                gridInfo.subGridSprites[i, 0] = terrainSprite.mainSprites[1, 0];
                            }
                            //满足右上角条件，使用右上角的图片
                            if (allTerrainGridInfos[x - 1, y + 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[0, 2] = terrainSprite.cornerSprites[1];
                            }
                            //满足左上角条件，使用左上角的图片
                            if (allTerrainGridInfos[x + 1, y + 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[2, 2] = terrainSprite.cornerSprites[3];
                            }

                        }

                        //右，上，左
                        //随机地选择一种图填充，[0][0]，[1][0]，[2][0]使用下Median图的第一个图片
                        if (allTerrainGridInfos[x - 1, y].terrainIndex == gridInfo.terrainIndex
                            && allTerrainGridInfos[x, y - 1].terrainIndex == gridInfo.terrainIndex
                            && allTerrainGridInfos[x + 1, y].terrainIndex == gridInfo.terrainIndex)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.GetVerRandomSprite();
                                }
                            }

                            for (int i = 0; i < 3; i++)
                            {
                                gridInfo.subGridSprites[i, 2] = terrainSprite.mainSprites[1, 2];
                            }
                            //满足左上角条件，使用左上角的图片
                            if (allTerrainGridInfos[x - 1, y - 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[0, 0] = terrainSprite.cornerSprites[0];
                            }
                            //满足右上角条件，使用右上角的图片
                            if (allTerrainGridInfos[x + 1, y - 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[2, 0] = terrainSprite.cornerSprites[2];
                            }

                        }

                        //上 左 下
                        //随机地选择一种图填充，[0][0]，[0][1]，[0][2]使用左Median图的第一个图片
                        if (allTerrainGridInfos[x, y - 1].terrainIndex == gridInfo.terrainIndex
                            && allTerrainGridInfos[x - 1, y].terrainIndex == gridInfo.terrainIndex
                            && allTerrainGridInfos[x, y + 1].terrainIndex == gridInfo.terrainIndex)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    gridInfo.subGridSprites[i, j] = terrainSprite.GetVerRandomSprite();
                                }
                            }

                            for (int i = 0; i < 3; i++)
                            {
                                gridInfo.subGridSprites[2, i] = terrainSprite.GetHorRandomSprite();
                            }
                            //满足左上角条件，使用左上角的图片
                            if (allTerrainGridInfos[x - 1, y - 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[0, 0] = terrainSprite.cornerSprites[0];
                            }
                            //满足左下角条件，使用左下角图片
                            if (allTerrainGridInfos[x - 1, y + 1].terrainIndex != gridInfo.terrainIndex)
                            {
                                gridInfo.subGridSprites[0, 2] = terrainSprite.cornerSprites[1];
                            }
                        }
                    }
                    break;
                // Fully surrounded: the full fill, then each of the four corners is checked on its
                // own diagonal.
                case 4:
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                gridInfo.subGridSprites[i, j] = terrainSprite.GetVerRandomSprite();
                            }
                        }

                        //满足左上角条件，使用左上角的图片
                        if (allTerrainGridInfos[x - 1, y - 1].terrainIndex != gridInfo.terrainIndex)
                        {
                            gridInfo.subGridSprites[0, 0] = terrainSprite.cornerSprites[0];
                        }
                        //满足左下角条件，使用左下角图片
                        if (allTerrainGridInfos[x - 1, y + 1].terrainIndex != gridInfo.terrainIndex)
                        {
                            gridInfo.subGridSprites[0, 2] = terrainSprite.cornerSprites[1];
                        }
                        //满足右上角条件，使用右上角的图片
                        if (allTerrainGridInfos[x + 1, y - 1].terrainIndex != gridInfo.terrainIndex)
                        {
                            gridInfo.subGridSprites[2, 0] = terrainSprite.cornerSprites[2];
                        }
                        //满足右下角条件，使用右下角图片
                        if (allTerrainGridInfos[x + 1, y + 1].terrainIndex != gridInfo.terrainIndex)
                        {
                            gridInfo.subGridSprites[2, 2] = terrainSprite.cornerSprites[3];
                        }
                    }
                    break;
            }

        }
        catch { }
    }

    // Use MouseEnter instead of Mousedown so that user can draw terrain by dragging mouse on the map
    void OnMouseEnter()
    {
        // Paints only while the map editor is active and MapCreater reports that painting has
        // started. Both conditions are checked again on every entry into a cell.
        if (GameConfig.gameMode == GameMode.MapEditing && MapCreater.instance.startPaint)
        {
            // The selected terrain's layer decides the target. Layer 0 paints this grid, layer 1
            // paints the grid at the same location in allTerrainGrids_1, and layer 2 goes to
            // MapCreater.PlaceTerrainExAboveTerrainGrid. Any other layer does nothing here.
            switch (TerrainPicker.instance.currentTerrain.layer)
            {
                case 0:
                    // On layer 0, hovering paints only in Single fill mode; other fill modes leave
                    // the grid unchanged.
                    if (TerrainPicker.instance.fillMode == TerrainFillMode.Single)
                    {
                        model = TerrainPicker.instance.currentTerrain;
                    }
                    break;
                case 1:
                    // Goes through the layer-1 grid's own model setter, so that grid redraws its
                    // own neighbourhood in the layer-1 array.
                    MapCreater.instance.allTerrainGrids_1[location.x, location.y].model = TerrainPicker.instance.currentTerrain;                    
                    break;
                case 2:
                    MapCreater.PlaceTerrainExAboveTerrainGrid(this, TerrainPicker.instance.currentTerrain);
                    break;
                default:
                    break;
            }

            // Index 0 is also written to the layer-1 grid at this location. Painting index 0 on
            // layer 0 therefore clears both layers here; on layer 1 it repeats the assignment
            // above.
            if (TerrainPicker.instance.currentTerrain.terrainIndex == 0)
            {                
                MapCreater.instance.allTerrainGrids_1[location.x, location.y].model = TerrainPicker.instance.currentTerrain;
            }
        }
    }

    /// <summary>
    /// Unity calls this every frame while the pointer stays over the collider, so the hovered
    /// transform stays current during editing.
    /// </summary>
    void OnMouseOver()
    {
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            CursorController.instance.currentHoverTerrainGrid = transform;
        }
    }
    
    /// <summary>
    /// 清空当前Grid上面的放置物
    /// </summary>
    public void CleanSubLayerObjects()
    {        
        // Clears every occupied flag first, so the grid reads as empty even if a later step
        // throws.
        for (int i = 0; i < subLayerOccupiedFlags.Length; i++)
        {
            subLayerOccupiedFlags[i] = false;
        }

        // Null slots are skipped. The slots themselves keep their references after the loop.
        foreach (Transform item in subLayerObjects)
        {
            if (null != item)
            {
                SRGridBase sRGridBase = item.GetComponent<SRGridBase>();
                // GetType() == typeof(TerrainGridEx) matches only that exact type, not subclasses.
                // A failed removal from MapCreater.instance.allSubTerrainGrids is ignored.
                if (sRGridBase != null && sRGridBase.GetType() == typeof(TerrainGridEx))
                {
                    TerrainGridEx temp = sRGridBase as TerrainGridEx;
                    try
                    {
                        MapCreater.instance.allSubTerrainGrids.Remove(temp);
                    }
                    catch { }
                    
                }
                // Only items that spriteGridsPool reports as spawned are returned to it, so
                // objects the pool does not track stay in the scene.
                if (PoolRepertory.spriteGridsPool.IsSpawned(item))
                {
                    PoolRepertory.spriteGridsPool.Despawn(item);
                }
            }
        }
    }    
}
