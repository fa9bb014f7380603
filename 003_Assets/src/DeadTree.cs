/*
 * Decoration with several visual variants, held in the animator's integer parameter "ShowType". A
 * random variant is picked when it is placed. The variant is saved to and restored from JSON under
 * "showType", and a whole-number slider shown while selected can change it.
 */
using LitJson;
using UnityEngine;

public class DeadTree : AdornmentBase
{
    public int totalTypeCount = 5;

    protected CustomSlider m_TypeSlider;

    /// <summary>
    /// -1 marks the value as not yet known; the getter then reads it from the animator once.
    /// </summary>
    private int m_ShowType = -1;

    public int showType
    {
        get
        {
            if (m_ShowType == -1)
            {
                m_ShowType = animator.GetInteger("ShowType");
            }
            return m_ShowType;
        }

        set
        {
            // Wraps the value into the variant count; with totalTypeCount 5, setting 7 stores 2.
            var value1 = value % totalTypeCount;
            m_ShowType = value1;
            animator.SetInteger("ShowType", m_ShowType);
        }
    }



    //write to jsondata,every attributes that descript componnet
    public override JsonData WriteToJsonData()
    {
        JsonData jd = base.WriteToJsonData();

        jd["showType"] = showType;
        return jd;
    }

    public override void OnPlaced()
    {
        base.OnPlaced();

        // The int overload of Random.Range excludes the maximum, so this picks 0 to totalTypeCount
        // - 1.
        showType = Random.Range(0, totalTypeCount);       
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // A missing or unreadable "showType" is ignored and the current variant is kept.
        try
        {
            showType = (int)jsonData["showType"];
        }
        catch { }
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            typeSlider.gameObject.SetActive(isSelected);
        }
    }

    protected CustomSlider typeSlider
    {
        get
        {
            if (m_TypeSlider == null)
            {
                // The range 0 to 4 covers the five variants that the default totalTypeCount
                // allows.
                m_TypeSlider = CommonTools.CreateSlider("类型", new Vector3(0, -50, 0), 0, 4, showType, customUiController.GetRectTransform());
                m_TypeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_TypeSlider.wholeNumbers = true;
                m_TypeSlider.onValueChanged.AddListener((v) =>
                {
                    showType = (int)TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_TypeSlider;
        }
    }

}
