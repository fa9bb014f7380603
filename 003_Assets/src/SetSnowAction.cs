/*
 * Sets snow strength through WeatherManager when the action runs; the integer strength is saved to
 * and loaded from JSON.
 */
using LitJson;
using System;
using UnityEngine;

[Serializable]
public class SetSnowAction : ActionBase
{
    /// <summary>
    /// Passed unchanged to SetSnowPower; no range is enforced here.
    /// </summary>
    public int snowPower;

    public SetSnowAction()
        : base()
    {
        PlayWhenSkip = true;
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
        // The explicit cast requires the stored value to be an integer JSON number; LitJson throws
        // on any other type.
        snowPower = (int)jsonData["snowPower"];
    }

    public override JsonData SaveToJsonData()
    {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["snowPower"] = snowPower;
        return jsonData;
    }

    public override void DoAction()
    {
        base.DoAction();
        WeatherManager.instance.SetSnowPower(snowPower);
    }
}
