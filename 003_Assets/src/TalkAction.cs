/*
 * Dialogue step for story scripts: JSON keeps only the talk model's ID, and loading looks the
 * model up again and derives the step's duration from its text. Showing, playing, stopping and
 * ending are handed to the TalkMsgUI singleton.
 */
using System.Reflection;
using LitJson;

public class TalkAction:ActionBase
{
	public const float BaseLastTime=1;
	public const float ShowSpeedPerSecond=20;
	public TalkModel TalkModel=new TalkModel();
	public TalkAction()
	{
		CouldTestPlay=true;
		CoundReset=true;
	}
	string TypePath
	{
		get{ return MethodInfo.GetCurrentMethod().DeclaringType.FullName+MethodInfo.GetCurrentMethod().DeclaringType.Namespace; }
	}
	public override JsonData SaveToJsonData ()
	{
		var data=base.SaveToJsonData ();
		data ["TalkModelId"] = TalkModel.ID;
		data ["TypePath"] = TypePath;
		return data;
	}
	public override void LoadFromJsonData (JsonData jsonData)
	{
		base.LoadFromJsonData (jsonData);
		TalkModel = TalkMsgManager.instance.FindTalkModelById ((int)jsonData ["TalkModelId"]);
		// Lasts one second plus the time to reveal the text at 20 characters per second; e.g. 40
		// characters give 40/20+1 = 3 seconds.
		ActionLastTime=  (float)TalkModel.TalkText.Length/ShowSpeedPerSecond+1;
	}
	public void SetModel(TalkModel talkModel)
	{
		TalkModel = talkModel;
		ActionLastTime=  TalkModel.TalkText.Length/ShowSpeedPerSecond+1;
	}
	public override void DoAction ()
	{
		base.DoAction ();
		TalkMsgUI.instance.UiPlayTalkAction (this);
	}
	public override void StopAction ()
	{
		base.StopAction ();
		TalkMsgUI.instance.Hide (0.1f);
	}
	public override void EndAction ()
	{
		base.EndAction ();
		TalkMsgUI.instance.CanSkipToNextAction = false;
	}
	public override void StartAction ()
	{
		base.StartAction ();
		TalkMsgUI.instance.Show ();
	}
	public override void SetDefaultParameters ()
	{
		base.SetDefaultParameters ();
		// Replaces the length-based duration with the model's own TalkLastTime.
		ActionLastTime = TalkModel.TalkLastTime;
	}
}
