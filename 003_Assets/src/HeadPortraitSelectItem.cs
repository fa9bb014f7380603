/*
 * A portrait entry that derives a required level from its index and shows that level, plus a
 * blocking overlay while the logged-in user's Lv is below it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadPortraitSelectItem : ImageSelectItemBase
{
    private int NeedLv;
    public GameObject BanedImage;
    public Text ConditionText;

    public override void SpecialInit(int index)
    {
 	    base.SpecialInit(index);

        // Indices 0 to 2 need Lv 1; from index 3 on, each step adds three, e.g. index 5 gives
        // (5-2)*3 = 9.
        if (index < 3)
        {
            NeedLv = 1;
        }
        else
        {
            NeedLv = (index - 2) * 3;
        }

        ConditionText.text = "Lv." + NeedLv;
        BanedImage.SetActive(!CheckCanUse());
    }

    public bool CheckCanUse()
    {
        if (UserInfoManager.instance.GetLoginUser().Lv >= NeedLv)
        {
            return true;
        }

        return false;
    }
}
