/*
 * Turns a zone placed in the editor into a speed boost. While the zone runs, a child trigger
 * collider gives any collider named "Head" a speed buff built from the zone's percent and
 * duration. Run and Stop turn that trigger on and off, and the trigger is found and wired the
 * first time it is used. The zone's scale, percent and duration are saved to and loaded from level
 * JSON. Selecting the zone builds three sliders that write straight back into those fields.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using Object = System.Object;

public class AccelerateZone : ComponentBase
{
  BoxCollider2D mRuntimeEffectCollider;

  BoxCollider2D runtimeEffectCollider
  {
    get
    {
      // The child lookup and event subscription run only while the cache is empty, so the handler
      // is attached once per instance.
      if (mRuntimeEffectCollider == null)
      {
        mRuntimeEffectCollider = transform.Find("RuntimeEffectCollider").GetComponent<BoxCollider2D>();
        mRuntimeEffectCollider.gameObject.GetComponent<CollisionChecker2D>().TriggerEnter2D += OnEnterEffect;
      }
      return mRuntimeEffectCollider;
    }
  }
  void OnEnterEffect(Collider2D other)
  {
    if (other.name == "Head")
    {
      // The buff goes on the BuffManager at the root of the hit object's hierarchy, not on the
      // Head object itself.
      var bm = other.transform.root.GetComponent<BuffManager>();
      var speedBuff = (Buff_SpeedUp)bm.AddBuff<Buff_SpeedUp>();
      // The value is stored as a whole percent and turned into a fraction here, so 150 becomes
      // 1.5. Both operands are float, so nothing is cut off by integer division.
      speedBuff.m_ChangePercent = speedChangeCount/100;
      speedBuff.lastTime = speedBuff.lastTimer = buffLastTime;
      speedBuff.OnDoEffect();
    }
  }

  CustomSlider m_SizeSlider;
  CustomSlider m_SpeedChangeCountSlider;
  CustomSlider m_BuffLastTimeSlider;

  /// <summary>
  /// Scales all three axes by the same value and reads back only x.
  /// </summary>
  public float Size
  {
    get { return transform.localScale.x; }
    set { transform.localScale = new Vector3(value, value, value); }
  }

  public float speedChangeCount = 100f;
  public float buffLastTime = 5f;
  #region 基本功能方法
  public override void Run()
  {
    base.Run();
    runtimeEffectCollider.enabled = true;
  }

  public override void Stop()
  {
    base.Stop();
    runtimeEffectCollider.enabled = false;
  }

  /// <summary>
  /// Values are written as double and read back with the matching double-to-float cast in
  /// ConfigWithJsonData.
  /// </summary>
  public override JsonData WriteToJsonData()
  {
    var data = base.WriteToJsonData();
    data["Size"] = (double)Size;
    data["SpeedChangeCount"] = (double)speedChangeCount;
    data["BuffLastTime"] = (double)buffLastTime;
    return data;
  }
  public override void ConfigWithJsonData(JsonData jsonData)
  {
    base.ConfigWithJsonData(jsonData);
    Size = (float)(double)jsonData["Size"];
    speedChangeCount = (float)(double)jsonData["SpeedChangeCount"];
    buffLastTime = (float)(double)jsonData["BuffLastTime"];
  }
  #endregion


  CustomSlider sizeSlider
  {
    get
    {
      // Each slider is created on first access and starts at the field's value at that moment. Its
      // listener passes each change through GetSliderValueOnShow and stores the result back into
      // the field.
      if (m_SizeSlider == null)
      {
        m_SizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50), 1, 10, Size, customUiController.GetRectTransform());
        m_SizeSlider.displayStyle = SliderDisplayStyle.Decimal;
        m_SizeSlider.onValueChanged.AddListener((v) =>
        {
          Size = TelvaTix.GetSliderValueOnShow(v);
        });
      }

      return m_SizeSlider;
    }
  }
  CustomSlider speedChangeCountSlider
  {
    get
    {
      if (m_SpeedChangeCountSlider == null)
      {
        m_SpeedChangeCountSlider = CommonTools.CreateSlider("加速百分比", new Vector3(0, -75), 0.1f, 200, speedChangeCount,
          customUiController.GetRectTransform());
        m_SpeedChangeCountSlider.displayStyle = SliderDisplayStyle.Percent;
        m_SpeedChangeCountSlider.onValueChanged.AddListener((v) =>
        {
          speedChangeCount = TelvaTix.GetSliderValueOnShow(v);
        });
      }

      return m_SpeedChangeCountSlider;
    }
  }
  CustomSlider buffLastTimeSlider
  {
    get
    {
      if (m_BuffLastTimeSlider == null)
      {
        m_BuffLastTimeSlider = CommonTools.CreateSlider("效果持续时间", Vector3.zero, 1, 5, buffLastTime, customUiController.GetRectTransform());
        m_BuffLastTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
        m_BuffLastTimeSlider.onValueChanged.AddListener((v) =>
        {
          buffLastTime = TelvaTix.GetSliderValueOnShow(v);
        });
      }
      return m_BuffLastTimeSlider;
    }
  }

  public override bool isSelected
  {
    set
    {
      // Setting this builds the sliders if they do not exist yet, then shows or hides all three
      // with the selection.
      base.isSelected = value;
      sizeSlider.gameObject.SetActive(value);
      speedChangeCountSlider.gameObject.SetActive(value);
      buffLastTimeSlider.gameObject.SetActive(value);
    }
  }

  public override Direction facingDirection
  {
    set
    {
      base.facingDirection = value;
      // The rotation comes from m_RotatingAngle, applied after the base setter has run.
      transform.rotation = Quaternion.Euler(new Vector3(0, 0, m_RotatingAngle));
    }
  }
}
