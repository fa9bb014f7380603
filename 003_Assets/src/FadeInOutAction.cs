/*
 * Blacks out the screen when the action starts and lifts the black screen when it is over. The
 * constructor leaves the skip and reset flags at the base action's defaults.
 */
using System.Reflection;
using LitJson;

public class FadeInOutAction : ActionBase
{
    private string TypePath { get { return MethodInfo.GetCurrentMethod().DeclaringType.FullName + MethodInfo.GetCurrentMethod().DeclaringType.Namespace; } }

    public FadeInOutAction()
    {
    }

    public override void LoadFromJsonData(JsonData jsonData)
    {
        base.LoadFromJsonData(jsonData);
        // The duration is held in the JSON as a double, so it is read as a double first and then
        // narrowed to float.
        ActionLastTime = (float)(double)jsonData["ActionLastTime"];
    }

    public override JsonData SaveToJsonData()
    {
        var jd = base.SaveToJsonData();
        jd["TypePath"] = TypePath;
        return jd;
    }

    public override void SetDefaultParameters()
    {
        base.SetDefaultParameters();
    }

    public override void OnStartAction()
    {
        base.OnStartAction();
        BlackScreen.instance.SetScreenBlack(true);
    }

    public override void OnActionOver()
    {
        base.OnActionOver();
        BlackScreen.instance.SetScreenBlack(false);
    }
}
