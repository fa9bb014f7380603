/*
 * Shows a small decorative part whose type plays the animator state named by that number. The type
 * is saved to JSON and edited through a lazily built integer slider that is shown only while the
 * part is selected.
 */
using UnityEngine;


using LitJson;
using DG.Tweening;
using System;

public  class SmallParts: AdornmentBase {

	private int m_Type=1;

	public int minIndex,maxIndex;
	public int type{
		get{ 
			return m_Type;
		}
		set{ 
			m_Type=value;
			// For example, type 2 plays state "2" on layer 0 from normalized time 0.
			animator.Play (m_Type.ToString (), 0, 0);
		}
	}

	public override void ConfigWithJsonData(JsonData jsonData){
		base.ConfigWithJsonData (jsonData);

		// Any exception while reading "type" is swallowed, so loading continues without an error.
		try{
			type=(int)jsonData["type"];
		}catch{

		}
	}
	public override LitJson.JsonData WriteToJsonData(){
		var jsonData=base.WriteToJsonData ();
		jsonData ["type"] = type;
		return jsonData;
	}
	protected CustomSlider m_TypeSlider;
	protected CustomSlider typeSlider{
		get{ 
			if (m_TypeSlider == null) {
				// The slider's bounds come from minIndex and maxIndex.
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
	public override bool isSelected {
		get{ 
			return base.isSelected;
		}
		set{ 
			base.isSelected = value;
			typeSlider.gameObject.SetActive (m_IsSelected);
		}
	}

}
