/*
 * Carries a call's outcome: a success flag, message text and a JSON payload string, both strings
 * defaulting to empty.
 */
using System;

namespace CAcidServerCommon.DB
{
    /// <summary>
    /// 返回消息对象
    /// </summary>
    public class ReturnMessage
    {
        public bool IsSuccess;
        public String Message = String.Empty;
        public String BackJsonStr = String.Empty;

     
    }
}
