/*
 * Describes one placeable item by its text keys and loads its prefab from Resources. It then
 * writes the drawing order and adornment flag onto the prefab's ComponentBase.
 */
using System;
using UnityEngine;

/// <summary>
/// 物件信息类
/// </summary>
[System.Serializable]
public class ComponentInfo {
	public string nameKey;		// 物件名称
	public string descKey;		// 物件描述
	public GameObject componentPrefab;  // 物件预制件

    public bool isAdornment;    // 是否为组件

    public ComponentInfo() {
    }

    /// <summary>
    /// 每一个组件都有这样的数据结构来表示
    /// </summary>
    /// <param name="pName">组件在多语言表中的Key</param>
    /// <param name="pDes">组件在多语言表中描述的Key</param>
    /// <param name="pPrefabName">组件预制件的名称</param>
    /// <param name="pZOrder">组件Z值的大小</param>
    public ComponentInfo(string pName, string pDes, string pPrefabName, int pZOrder , bool isAdornment) {
		nameKey = pName;
		descKey = pDes;

        // For example, "Tree" loads "Prefabs/Components/Tree", or
        // "Prefabs/Components/Adornments/Tree" for an adornment.
        string path = isAdornment ? "Prefabs/Components/Adornments/" + pPrefabName : "Prefabs/Components/" + pPrefabName ;
        componentPrefab = Resources.Load(path) as GameObject;

        if (componentPrefab == null)
        {
            Debug.LogWarning("Nmae :"+pPrefabName + " #### Paht :"+path);
            // On a failed load the field isAdornment keeps its default false, whatever was passed
            // in.
            return;
        }

		// These values are set on the loaded prefab asset itself, so copies instantiated from it
		// start with them.
		ComponentBase componentBase = componentPrefab.GetComponent<ComponentBase> ();
		componentBase.initialZOrder = pZOrder;
		componentBase.ZOrder = pZOrder;
        this.isAdornment = isAdornment;
        componentBase.isAdornment = isAdornment;
    }
}
