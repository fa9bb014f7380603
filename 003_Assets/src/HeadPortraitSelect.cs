/*
 * Builds a portrait picker. LoadData loads every sprite under scanDirectory and sorts them by
 * their position in HeadIndexList. It then instantiates one item per sprite into content, each
 * wired back to this selector. Clicking an item hides the picker and passes the item's imagePath
 * to uiPanel.ChangePortrait. Show, Hide and ChangeShowState keep isShow in step with the
 * GameObject's active state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HeadPortraitSelect : ImageSelectBase
{
    public PlayerInfoShowPanel uiPanel;

    public bool isShow;

    public static List<string> HeadIndexList = new List<string>(){ "11", "boss", "夏洄", "大明", "红", "绿", "黄", "追踪", "炮", "自爆", "砸车", "激光", "巡逻", "boss2", };

    /// <summary>
    /// Linear search that returns the position of name in HeadIndexList, or -1 when it is absent.
    /// For example "boss" gives 1, and any unlisted sprite gets -1, so it sorts before every listed
    /// one.
    /// </summary>
    public int GetHeadIconIndex(string name)
    {
        var index = 0;
        foreach (var tmpString in HeadIndexList)
        {
            if (tmpString == name)
            {
                return index;
            }
            else
            {
                index++;
            }
        }
        return -1;
    }

    /// <summary>
    /// Upper bound on created items; the LIMIT branch in LoadData is reached only when more than
    /// 9999 sprites load.
    /// </summary>
    private int LimtCount
    {
        get { return 9999; }
    }
    public override void OnItemClick(ImageSelectItemBase item)
    {
        base.OnItemClick(item);
        Hide();
        uiPanel.ChangePortrait(item.imagePath);
    }

    public override void LoadData()
    {
        var spriteList = Resources.LoadAll<Sprite>(scanDirectory).ToList();

        UnityExtendAPI.RemoveChildren(content);
        // LINQ orderby is stable, so sprites with the same key, such as all unlisted ones at -1,
        // keep their load order.
        var query = from sprite in spriteList
                    orderby GetHeadIconIndex(sprite.name)
                    select sprite;
        var count = 0;

        foreach (var sprite in query)
        {
            count++;

            if (count <= LimtCount)
            {
                //注意3参数false，否则预设会跟着集合
                var go = GameObject.Instantiate(itemPrefab, content, false) as GameObject;
                var item = go.GetComponent<ImageSelectItemBase>();

                item.SetMessageTarget(this);
                item.SetImage(sprite);
                // Passes the zero-based position in sorted order, which HeadPortraitSelectItem
                // turns into a required level.
                item.SpecialInit(count - 1);
                item.Regist();
                go.name = sprite.name;
            }
            else
            {
                print("LIMIT");
                break;
            }
        }

        print("加载头像图标完成...");
    }

    public void Show()
    {
        gameObject.SetActive(true);
        isShow = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        isShow = false;
    }

    public void ChangeShowState()
    {
        if (isShow)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }
}
