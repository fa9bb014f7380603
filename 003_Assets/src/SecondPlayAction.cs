/*
 * Carries no settings or behaviour of its own; it only adds its type path to the base JSON so it
 * can be saved and loaded like other actions.
 */
using LitJson;
using System;

[Serializable]
public class SecondPlayAction : ActionBase {
    public SecondPlayAction()
      : base() {

    }

    private string TypePath {
        get {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        return jsonData;
    }
}
