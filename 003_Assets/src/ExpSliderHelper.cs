/*
 * Drives an experience bar on a slider fixed at 0 to 100. ChangeValue maps a 0 to 1 fraction onto
 * the slider. SetStartAddExp opens a gain phase: it moves the bar to the stored default value,
 * switches the fill to NewExpFill and shows either "+amount" or a localized offline label. While a
 * phase is open, reaching 100 swaps to the full background and pulses the level-up text. Phases
 * are counted, so visuals reset only when every start has a matching SetEnd and ResetWhenEnd is
 * set. Start must run first so the level-up font size is captured.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class ExpSliderHelper : MonoBehaviour
{
	[SerializeField]
	public Transform ExpFill,NewExpFill,ExpFullBG;
	[SerializeField]
	public Text ValueText;
	[SerializeField]
	public Text InfoText;
	[SerializeField]
	public Text LvUpText;
	public Slider ExpSlider;

	[SerializeField]
	public Text ToAnimationLvText;
	public bool ResetWhenEnd = false;

	/// <summary>
	/// Number of open gain phases; SetAdd raises it for true and lowers it for false.
	/// </summary>
	int startAddCount = 0;

	public float Value{
		get{ return ExpSlider.value;}
		set{ ExpSlider.value = value;}
	}
	bool SetAdd{
		set{ 
			if( value )
			{
				startAddCount++;
			}else{
				startAddCount--;
			}
		}
	}
	public bool IsStart{
		get{ return startAddCount != 0;}
	}
	public void SetStartAddExp( float addExp )
	{
		SetAdd = true;
		// True right after the increment unless an unmatched SetEnd had left the count at -1.
		if (IsStart)
		{
			ExpSlider.value = defaultValue;
			ExpSlider.fillRect = (RectTransform)NewExpFill;
			InfoText.gameObject.SetActive(true);
			if (GameConfig.enableOnline) {
				InfoText.text = "+" + addExp;
			} else {
				Debug.LogError (L10NManager.instance ["ui_label_localexp"]);
				InfoText.text =L10NManager.instance["ui_label_localexp"];
			}
		}
	}
	public void SetEnd()
	{
		SetAdd = false;
		if( !IsStart && ResetWhenEnd ){
			ExpFullBG.gameObject.SetActive( false );
			ExpFill.gameObject.SetActive( true );
			ExpSlider.fillRect = (RectTransform)ExpFill;
			InfoText.gameObject.SetActive(false);
			LvUpText.gameObject.SetActive(false);
		}
	}
	float defaultValue = 0;
	public void SetDefaultValue( float value )
	{
		// Stored in slider units, so 0.35 becomes 35.
		defaultValue = value * 100;
	}
	// Use this for initialization
	void Start ()
	{
		ExpSlider.fillRect = (RectTransform)ExpFill;
		ExpSlider.direction = Slider.Direction.LeftToRight;
		ExpSlider.minValue = 0;
		ExpSlider.maxValue = 100;
		ExpSlider.wholeNumbers = true;
		ExpSlider.transition = Selectable.Transition.None;
		oriLvUpFontSize = LvUpText.fontSize;
		LvUpText.gameObject.SetActive(false);
		if (!GameConfig.enableOnline) {
			InfoText.text =L10NManager.instance["ui_label_localexp"];
		}
	}
	bool lvlupFlag = false;
	int oriLvUpFontSize;
	public void ChangeValue( float value )
	{
		this.ExpSlider.value = value * 100;
		if( IsStart )
		{
			// The flag is cleared again below, so the pulse repeats on every call while the value
			// stays at 100 during a phase.
			if( !lvlupFlag && this.ExpSlider.value >=100 )
			{
				lvlupFlag = true;
			}
			if( lvlupFlag )
			{
				if( ExpFill.gameObject.activeInHierarchy )
				{
					ExpFill.gameObject.SetActive( false );
					ExpFullBG.gameObject.SetActive( true );
					LvUpText.gameObject.SetActive(true);
				}
				LvUpText.fontSize = oriLvUpFontSize;
				// Tweens the font size from half its original back up to it over 0.5 seconds with
				// elastic easing.
				DOTween.To(()=>LvUpText.fontSize / 2, x=>LvUpText.fontSize = x, LvUpText.fontSize , 0.5f).SetAutoKill(true).SetEase(Ease.OutElastic);
				lvlupFlag = false;
			}
		}
	}
}
