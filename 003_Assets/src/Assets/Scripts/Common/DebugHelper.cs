/*
 * Logs InErrorMessage as a Unity error when the condition is false; it does not throw, so
 * execution carries on.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    public abstract class DebugHelper
    {
        protected DebugHelper()
        {
        }

        public static void Assert(bool bInCondition, string InErrorMessage = "")
        {
            if (!bInCondition)
            {
                Debug.LogError(InErrorMessage);
            }
        }
    }
}
