/*
 * Slows any collider named "Head" by adding a slow buff to the BuffManager on its root object,
 * whenever it enters the child trigger "RuntimeEffectCollider". Run turns that trigger
 * on and Stop turns it off. The size, percentage and duration fields are edited through sliders
 * that are built on first selection, and they are saved to and loaded from JSON.
 */
using UnityEngine;
using UnityEngine.Events;
using LitJson;

public class DecelerationZone : ComponentBase {
	private BoxCollider2D mRuntimeEffectCollider;
	CustomSlider m_SizeSlider;
	CustomSlider m_SpeedChangeCountSlider;
	CustomSlider m_BuffLastTimeSlider;
	public float speedChangeCount = 100;
	public float buffLastTime = 5f;
	public float Size {
		get {
			return transform.localScale.x;
		}
		set {
			transform.localScale = new Vector3 (value, value, value);
		}
	}
	
	BoxCollider2D runtimeEffectCollider {
		get {
			if (mRuntimeEffectCollider == null) {
				mRuntimeEffectCollider = transform.Find ("RuntimeEffectCollider").GetComponent<BoxCollider2D> ();
				// This handler is attached only on the first access, because the getter caches
				// the collider, so it is never attached twice.
				mRuntimeEffectCollider.gameObject.GetComponent<CollisionChecker2D> ().TriggerEnter2D += OnEnterEffect;
			}
			return mRuntimeEffectCollider;
		}
	}

	void OnEnterEffect (Collider2D other)
	{
		// Colliders with any other name are ignored.
		if (other.name == "Head") {
			BuffManager manager = other.transform.root.GetComponent<BuffManager> ();
			Buff_Slow debuff = manager.AddBuff<Buff_Slow> () as Buff_Slow;
			// Converts the percentage into a negative fraction. For example, 100 becomes -1.0 and
			// 50 becomes -0.5.
			debuff.m_ChangePercent = -1.0f * speedChangeCount / 100f;
            // Both the total duration and the remaining timer start at buffLastTime.
            debuff.lastTime = debuff.lastTimer = buffLastTime;
            debuff.OnDoEffect();
		}
	}
	
	public override void Run()
	{
		base.Run ();
		runtimeEffectCollider.enabled = true;
    }
	
	public override void Stop()
	{
		base.Stop ();
		runtimeEffectCollider.enabled = false;
	}

	public override JsonData WriteToJsonData()
	{
		JsonData jsonData = base.WriteToJsonData ();
		// Values are written as doubles so that ConfigWithJsonData can read them back with a
		// (double) cast.
		jsonData ["Size"] = (double)Size;
		jsonData ["SpeedChangeCount"] = (double)speedChangeCount;
		jsonData["BuffLastTime"] = (double)buffLastTime;
		return jsonData;
	}
	
	public override void ConfigWithJsonData(JsonData jsonData)
	{
		base.ConfigWithJsonData (jsonData);
		// Setting Size scales all three axes evenly, so reading back localScale.x gives the whole
		// size.
		Size = (float)(double)jsonData ["Size"];
		speedChangeCount = (float)(double)jsonData["SpeedChangeCount"];
		buffLastTime = (float)(double)jsonData ["BuffLastTime"];
    }

	CustomSlider sizeSlider {
		get {
			if (m_SizeSlider == null) {
				m_SizeSlider = CommonTools.CreateSlider ("体积", new Vector3 (0, -50, 0), 1, 10, Size, customUiController.GetRectTransform ());
				m_SizeSlider.displayStyle = SliderDisplayStyle.Decimal;
				// The displayed slider value is converted by TelvaTix before it is stored.
				m_SizeSlider.onValueChanged.AddListener ((float v) => {
					Size = TelvaTix.GetSliderValueOnShow (v);
				});
			}
			return m_SizeSlider;
		}
	}

	CustomSlider speedChangeCountSlider {
		get {
			if (m_SpeedChangeCountSlider == null) {
				m_SpeedChangeCountSlider = CommonTools.CreateSlider ("减速百分比", new Vector3 (0, -75, 0), 0.1f, 200f, speedChangeCount, customUiController.GetRectTransform ());
				m_SpeedChangeCountSlider.displayStyle = SliderDisplayStyle.Percent;
				m_SpeedChangeCountSlider.onValueChanged.AddListener ((float v) => {
					speedChangeCount = TelvaTix.GetSliderValueOnShow (v);
				});
			}
			return m_SpeedChangeCountSlider;
		}
	}
	
	CustomSlider buffLastTimeSlider {
		get {
			if (m_BuffLastTimeSlider == null) {
				m_BuffLastTimeSlider = CommonTools.CreateSlider ("效果持续时间", Vector3.zero, 1, 5, buffLastTime, customUiController.GetRectTransform ());
				m_BuffLastTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
				m_BuffLastTimeSlider.onValueChanged.AddListener ((float v) => {
					buffLastTime = TelvaTix.GetSliderValueOnShow (v);
				});
			}
			return m_BuffLastTimeSlider;
		}
	}
	
	
	public override bool isSelected {
		set {
			base.isSelected = value;
			// The first selection creates all three sliders through their getters. After that,
			// selecting only shows or hides them.
			sizeSlider.gameObject.SetActive (value);
			speedChangeCountSlider.gameObject.SetActive (value);
			buffLastTimeSlider.gameObject.SetActive (value);
		}
	}
	
	public override Direction facingDirection {
		set {
			base.facingDirection = value;
			// Rotates about the z axis only, using m_RotatingAngle after the base setter has run.
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, m_RotatingAngle));
		}
	}
}
