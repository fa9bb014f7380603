/*
 * Shows a ruined-building adornment as a sprite picked from spriteLists by snow level and 1-based
 * type. An optional Shadow child copies that sprite or uses a fixed one. type, snowLevel and model
 * are saved and loaded as JSON. In the editor, two lazily built sliders change type and snow
 * level, and the type range comes from model and maxSnowLevel.
 */
using UnityEngine;


using LitJson;
using DG.Tweening;
using System;

public class RuinedBuildings: AdornmentBase {

	/// <summary>
	/// Indexed as spriteLists[snowLevel].sprites[type - 1], so every level from 0 to maxSnowLevel
	/// is read.
	/// </summary>
	public SpriteList[] spriteLists;
   
    /// <summary>
    /// Chooses the type range in typeSlider and, when 0, enables the special shadow sprites.
    /// </summary>
    public int model = 0;

	private SpriteRenderer m_ShadowSR;

	private int m_Type=1;
	private int m_SnowLevel;

	public int maxSnowLevel=2;
	
	[HideInInspector]
	public int min=1,max=100;
	/// <summary>
	/// The value is stored first, then any exception from an out-of-range index is swallowed and
	/// the old sprite stays. Type 1 maps to sprites[0]. The shadow copies the new sprite, except
	/// for model 0 with type 4 and maxSnowLevel 2, or model 0 with type 1 and maxSnowLevel 1, which
	/// use fixed sprites from the first list.
	/// </summary>
	public int type{
		get{ 
			return m_Type;
		}
		set{ 
			m_Type=value; 
			try{
				spriteRenderer.sprite=spriteLists [snowLevel].sprites [m_Type - 1];
				if (m_ShadowSR != null) {
					m_ShadowSR.sprite = spriteRenderer.sprite;
					if(model==0 && m_Type==4 && maxSnowLevel==2){
						m_ShadowSR.sprite=spriteLists[0].sprites[0];
					}else if(model==0 && m_Type==1 && maxSnowLevel==1){
						m_ShadowSR.sprite=spriteLists[0].sprites[1];
					}
					
				}
			}catch{

			}
		}
	}
	public int snowLevel{
		get{ 
			return m_SnowLevel;
		}
		set{ 
			// Clamped to 0..maxSnowLevel, so 5 with maxSnowLevel 2 becomes 2; the shadow is not
			// updated here.
			m_SnowLevel=Mathf.Clamp(value,0,maxSnowLevel); 
			spriteRenderer.sprite = spriteLists[m_SnowLevel].sprites[type-1];
		}
	}
	protected override void Awake(){
        base.Awake();

		var shadow = this.transform.Find ("Shadow");
		if (shadow != null) {
			m_ShadowSR = shadow.GetComponent<SpriteRenderer> ();
        }

    }

	/// <summary>
	/// A stored type of 0 becomes 1 so that the sprite index is never -1. model and snowLevel are
	/// optional, and any exception stops reading the remaining fields without raising an error. The
	/// snowLevel setter picks the main sprite again for the loaded level.
	/// </summary>
	public override void ConfigWithJsonData(JsonData jsonData){
		base.ConfigWithJsonData (jsonData);
		try{
			var recType=(int)jsonData["type"];
			if(recType==0){
				recType=1;
			}
			type=recType;
            if (UnityExtendAPI.Contains(jsonData,"model")) {
                model = (int)jsonData["model"];
            }
            if (UnityExtendAPI.Contains(jsonData,"snowLevel")) {
                snowLevel = (int)jsonData["snowLevel"];
            }
            
		}catch{
            
		}
	}

	public override LitJson.JsonData WriteToJsonData(){
		var jsonData=base.WriteToJsonData ();
		jsonData ["type"] = type;
		jsonData ["snowLevel"] = snowLevel;
        jsonData["model"] = model;
		return jsonData;
	}

	
	protected CustomSlider m_TypeSlider;
	protected CustomSlider m_SnowLevelSlider;
	protected CustomSlider typeSlider{
		get{ 
			if (m_TypeSlider == null) {
                // Ranges are chosen from maxSnowLevel and model; for example, maxSnowLevel 2 with
                // model 2 gives 7 to 9.
                if (maxSnowLevel == 2) {
                    switch (model)
                    {
                        case (0):
                            min = 1;
                            max = 4;
                            break;

                        case (1):
                            min = 5;
                            max = 6;
                            break;
                        case (2):
                            min = 7;
                            max = 9;
                            break;
                        case (3):
                            min = 10;
                            max = 13;
                            break;
                        case (4):
                            min = 1;
                            max = 19;
                            break;
                        case (5):
                            min = 1;
                            max = 17;
                            break;

                    }
                }
                else if(maxSnowLevel == 1)
                {
                    switch (model)
                    {
                        case (0):
                            min = 1;
                            max = 2;
                            break;

                        case (1):
                            min = 3;
                            max = 5;
                            break;
                        case (2):
                            min = 6;
                            max = 8;
                            break;
                        case (3):
                            min = 9;
                            max = 11;
                            break;
                        case (4):
                            min = 12;
                            max = 13;
                            break;
                        case (5):
                            min = 1;
                            max = 4;
                            break;

                    }
                }
                // A type still at its default of 1 jumps to min so the slider starts inside its
                // range.
                if (type == 1)
                {
                    type = min;
                }
                    m_TypeSlider = CommonTools.CreateSlider ("类型", new Vector3 (0, -50, 0), min, max, type, customUiController.GetRectTransform ());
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
				// Integer slider from 0 to maxSnowLevel.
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
	/// <summary>
	/// Both sliders are created on the first set and shown only while selected.
	/// </summary>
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
	/// <summary>
	/// Mirrors the flip onto the shadow when one exists.
	/// </summary>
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
        // Reassigning type reapplies the sprite and shadow for the current snow level and model.
        type = type;//更新物体类型
      
    }
}
