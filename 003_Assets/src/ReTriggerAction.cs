/*
 * Stores only a skipTalk flag and its type path. It defines no DoAction of its own, so running it
 * does whatever the base action does.
 */
using LitJson;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class ReTriggerAction : ActionBase
{
    public bool skipTalk { get; set; }

    public ReTriggerAction()
        : base()
    {
        CoundReset = true;
    }

    private string TypePath
    {
        get
        {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override void LoadFromJsonData(JsonData jsonData)
    {
        base.LoadFromJsonData(jsonData);
        // Older data without the key leaves skipTalk unchanged: false for a fresh instance, or
        // true after SetDefaultParameters.
        if (jsonData.Contains("skipTalk"))
        {
            skipTalk = (bool)jsonData["skipTalk"];
        }
    }

    public override JsonData SaveToJsonData()
    {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["skipTalk"] = skipTalk;
        return jsonData;
    }

    public override void SetDefaultParameters()
    {
        base.SetDefaultParameters();
        skipTalk = true;
    }
}
