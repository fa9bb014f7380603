/*
 * Holds a fastest-time value and a list of player names for each of the normal and challenge
 * modes.
 */
using System;
using System.Collections.Generic;

namespace CAcidServerCommon.DB
{
    //最快五名的数据
    public class TopFiveScore
    {
        public int FastSecond_Norm = 0;
        public int FastSecond_Challenge = 0;
        public List<String> playerNameList_Norm = new List<string>();
        public List<String> playerNameList_Challenge = new List<string>();
    }
}
