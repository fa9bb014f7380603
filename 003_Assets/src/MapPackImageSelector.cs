/*
 * Shows and hides the picker by switching its GameObject and tracking that in isShow; after a
 * click it hides and refreshes the map pack details if one is being edited.
 */
using UnityEngine;

public class MapPackImageSelector :ImageSelectBase{

    public bool isShow;
    public override void OnItemClick(ImageSelectItemBase item)
    {
        base.OnItemClick(item);
        Hide();

        if (MapPackEditPanel.IsEditAnyMapPack())
        {
            MapPackEditPanel.instance.ShowMapPackDetails();
        }
    }

    public override void LoadData()
    {
        base.LoadData();

        print("加载地图包图标完成...");
    }

    public void Show()
    {
        gameObject.SetActive(true);
        isShow = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        isShow =false;
    }

    public void ChangeShowState()
    {
        // isShow changes only through Show and Hide, so activating the GameObject any other way
        // makes this toggle pick the wrong branch.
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
