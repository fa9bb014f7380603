/*
 * Shows a ruined-building adornment driven by its animator rather than by sprite lists. type plays
 * the animator state named by the number, and snow level is passed to the animator as a float from
 * 0 to 1. Both values are saved to JSON and edited while selected through lazily built integer
 * sliders.
 */
using UnityEngine;


using LitJson;
using DG.Tweening;
using System;

public  class RuinedBuildingsEx : AdornmentBase {

	private SpriteRenderer m_ShadowSR;

	private int m_Type=1;
	private int m_SnowLevel;

	public int minIndex,maxIndex;
	public int maxSnowLevel=2;
	public int type{
		get{ 
			return m_Type;
		}
		set{ 
			m_Type=value;
			// Plays the state named after the number on layer 0 from the start; for example, type
			// 3 plays "3".
			animator.Play (m_Type.ToString (), 0, 0);
		}
	}
	public int snowLevel{
		get{ 
			return m_SnowLevel;
		}
		set{ 
			m_SnowLevel = Mathf.Clamp (value,0,maxSnowLevel);
			// Normalized; for example, level 1 with maxSnowLevel 2 sends 0.5.
			animator.SetFloat ("SnowLevel", (float)m_SnowLevel/(float)maxSnowLevel);
		}
	}
	protected override void Awake(){
        base.Awake();
		var shadow = this.transform.Find ("Shadow");
		if (shadow != null) {
			m_ShadowSR = shadow.GetComponent<SpriteRenderer> ();
		}
    }

	public override void ConfigWithJsonData(JsonData jsonData){
		base.ConfigWithJsonData (jsonData);

		// If reading type throws, snowLevel is skipped as well, and no error is raised.
		try{
			type=(int)jsonData["type"];
			snowLevel=(int)jsonData["snowLevel"];
		}catch{

		}
	}
	public override LitJson.JsonData WriteToJsonData(){
		var jsonData=base.WriteToJsonData ();
		jsonData ["type"] = type;
		jsonData ["snowLevel"] = snowLevel;
		return jsonData;
	}
	protected CustomSlider m_TypeSlider;
	protected CustomSlider m_SnowLevelSlider;
	protected CustomSlider typeSlider{
		get{ 
			if (m_TypeSlider == null) {
				// The bounds come from the minIndex and maxIndex fields.
				m_TypeSlider = CommonTools.CreateSlider ("类型", new Vector3 (0, -50, 0), minIndex,maxIndex, type, customUiController.GetRectTransform ());
				m_TypeSlider.displayStyle = SliderDisplayStyle.Decimal;
				m_TypeSlider.wholeNumbers = true;
				m_TypeSlider.onValueChanged.AddListener ((v) => {
					type=(int)TelvaTix.GetSliderValueOnShow(v);
				});
			}
			return m_TypeSlider;
		}
	}

	protected CustomSlider snowLevelSlider{
		get{ 
			if (m_SnowLevelSlider == null) {
				m_SnowLevelSlider = CommonTools.CreateSlider ("雪覆盖程度", new Vector3 (0, -50, 0), 0,maxSnowLevel, snowLevel, customUiController.GetRectTransform ());
				m_SnowLevelSlider.displayStyle = SliderDisplayStyle.Decimal;
				m_SnowLevelSlider.wholeNumbers = true;
				m_SnowLevelSlider.onValueChanged.AddListener ((v) => {
					snowLevel=(int)TelvaTix.GetSliderValueOnShow(v);
				});
			}
			return m_SnowLevelSlider;
		}
	}
	public override bool isSelected {
		get{ 
			return base.isSelected;
		}
		set{ 
			base.isSelected = value;
			typeSlider.gameObject.SetActive (m_IsSelected);
			snowLevelSlider.gameObject.SetActive (m_IsSelected);
		}
	}
	public override bool isFlip {
		get{ 
			return base.isFlip;
		}
		set{ 
			base.isFlip = value;
			if (m_ShadowSR != null) {
				m_ShadowSR.flipX = m_IsFlip;
			}
		}
	}

	public override void Stop(){
		base.Stop ();
        // Reassigning type replays its animator state from the start.
        type = type;
    }
}
