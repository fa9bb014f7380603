/*
 * A grid cell holding its position, its G, H and F scores, a parent link and a type. Sorting a
 * list of cells orders them by ascending F.
 */
using UnityEngine;
using System;

public class Grids_3D : IComparable
{
    //格子的位置
    public int x;
    public int y;

    //格子的分值
    public int G;
    public int F;
    public int H;

    //父节点
    public Grids_3D fatherMode = null;

    //格子的类型
    public Grids3DType gridsType;

    #region IComparable接口 
    public int CompareTo(object obj)//是 IComparable接口中的方法 
    {
        // Any non-`Grids_3D` argument makes this cast throw. Equal F values compare as 0.
        Grids_3D other = (Grids_3D)obj;
        if (F < other.F)
            return -1;
        else if (F > other.F)
            return 1;
        return 0;
    }
    #endregion
}
