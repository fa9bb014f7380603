/*
 * Timed wait step that can mirror its countdown on the shared Countdown display, showing it at
 * start, updating it while the timer runs and hiding it when over.
 */
using System.Reflection;
using LitJson;
using System.Linq;

[System.Serializable]
public class WaitAction : ActionBase {
	public bool showTimerUI { get; set;}
	public WaitAction ()
	{
		CoundReset = true;
	}
	string TypePath {
		get{ return MethodInfo.GetCurrentMethod ().DeclaringType.FullName + MethodInfo.GetCurrentMethod ().DeclaringType.Namespace; }
	}
	public override void LoadFromJsonData (JsonData jsonData){
		base.LoadFromJsonData (jsonData);
		// LitJson reads numbers as double, so the value goes through double before becoming float.
		ActionLastTime = (float)(double)jsonData ["ActionLastTime"];
		// Saves without showTimerUI load with it left false.
		if( UnityExtendAPI.Contains(jsonData,"showTimerUI")){
			showTimerUI = (bool)jsonData["showTimerUI"];
		}
	}
	public override JsonData SaveToJsonData ()
	{
		var data = base.SaveToJsonData ();
		data ["TypePath"] = TypePath;
		data ["showTimerUI"] = showTimerUI;
		return data;
	}
	public override void SetDefaultParameters ()
	{
		base.SetDefaultParameters ();
	}
	public override void OnActionCenterTimerRun ()
	{
		base.OnActionCenterTimerRun ();
		if (showTimerUI) {
			Countdown.instance.timer = countdownTimer;
		}
	}
	public override void OnStartAction ()
	{
		base.OnStartAction ();
		if (showTimerUI) {
			Countdown.instance.Show ();
		} else {
			// Hides any countdown still up, so a wait without a timer shows none.
			Countdown.instance.Hide ();
		}
	}
	public override void OnActionOver ()
	{
		base.OnActionOver ();
		if (showTimerUI) {
			Countdown.instance.Hide ();
		}
	}
}
