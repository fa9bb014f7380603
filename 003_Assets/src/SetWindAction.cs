/*
 * Sets wind strength and direction through WindController when the action runs. Both values are
 * kept as floats that round-trip through JSON.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class SetWindAction : ActionBase {
    public float WindPower = 0;
    /// <summary>
    /// Passed to SetWind without a range check or unit conversion, like WindPower.
    /// </summary>
    public float WindAngle = 0;

    public SetWindAction()
      : base() {
        PlayWhenSkip = true;
    }

    private string TypePath {
        get {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override void LoadFromJsonData(JsonData jsonData) {
        base.LoadFromJsonData(jsonData);
        // A float assigned to JsonData is stored as a double, so loading casts to double first and
        // then narrows to float.
        WindPower = (float)(double)jsonData["WindPower"];
        WindAngle = (float)(double)jsonData["WindAngle"];
        Debug.Log("Load SetWind Action");
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["WindPower"] = WindPower;
        jsonData["WindAngle"] = WindAngle;
        return jsonData;
    }

    public override void DoAction() {
        base.DoAction();
        WindController.instance.SetWind(WindPower, WindAngle);
    }
}
