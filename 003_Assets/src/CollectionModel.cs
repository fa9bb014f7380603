/*
 * Holds one collectible's table fields and its current CollectionState, with name and description
 * texts looked up through L10NManager on every read so they follow the active language. Only the
 * ID and state go into or come out of save JSON.
 */
using LitJson;
using System;
using UnityEngine;

/// <summary>
/// 收藏模型数据
/// </summary>
[Serializable]
public class CollectionModel  {
    public int collectionID;
    public string collectionKey;
    public string iconName;
    public string describeKey;
    public string detailDescribeKey;
    public string collectionName { get { return L10NManager.instance[collectionKey]; } }
    public string desc { get { return L10NManager.instance[describeKey]; } }

    public string detailDesc {
        get {
            m_DetailDesc = L10NManager.instance[detailDescribeKey];
            // Turns the two-character sequence backslash plus n from the text table into a real
            // line break.
            m_DetailDesc = m_DetailDesc.Replace("\\n", "\n");
            return m_DetailDesc;
        }
    }

    string m_DetailDesc;
    public CollectionType collectionType;
    public string showWordKey;
    public string showWord { get { return L10NManager.instance[showWordKey]; } }
    public int correlationCarID;
    public CollectionState CollectionState = CollectionState.NotFind;

    public string GetIconPath() {
        // The resource prefix and iconName are joined directly with no separator added.
        return GameConfig.COLLECTIONS_ICON_RESOURCEPATH + iconName;
    }

    public virtual JsonData SaveToJsonData() {
        JsonData collectionData = new JsonData();
        collectionData["ID"] = collectionID;
        // The enum is stored as its int value and cast back in LoadFromJsonData.
        collectionData["CollectionState"] = (int) CollectionState;
        return collectionData;
    }

    public virtual void LoadFromJsonData(JsonData jsonData) {
        collectionID = (int) jsonData["ID"];
        CollectionState = (CollectionState) (int) jsonData["CollectionState"];
    }
}
