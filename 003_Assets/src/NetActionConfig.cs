/*
 * Declares an empty class with no fields, members or behaviour.
 */
using CAcidServerCommon;

using UnityEngine;

public class NetActionConfig
{
}
