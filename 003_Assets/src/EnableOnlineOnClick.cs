/*
 * Sets online mode on click. When offline, it logs in the test user, taking the player name from
 * the third comma-separated field of the account file if present, then loads player info.
 */
using UnityEngine;
using System;

//内网、外网切换
public class EnableOnlineOnClick : OnClickBehaviour
{
    public bool enableOnline = true;
    protected override void OnClick()
    {
        GameConfig.enableOnline = enableOnline;
        if (!enableOnline)
        {
            var info = TelvaTix.ReadText(TelvaTix.ACCOUNT_FILE_PATH);
            if (!string.IsNullOrEmpty(info))
            {
                var dInfoList = info.Split(',');
                if (dInfoList.Length >= 3)
                {
                    GameConfig.testUser.PlayerName = dInfoList[2];
                }
            }
            UserInfoManager.instance.SetLoginUser(GameConfig.testUser);
            PlayerInfo.instance.LoadPlayerInfo();
        }
    }
}
