/*
 * A road sign whose size is a uniform scale. It uses a separate child collider while the level
 * runs: Run switches to that collider and Stop switches back to the main one. Size is saved to
 * JSON and edited with a slider shown while the sign is selected.
 */
using UnityEngine;
using LitJson;

public class RoadSign : ComponentBase
{

    /// <summary>
    /// The scale is always written equally on all three axes, so reading x gives the whole size.
    /// </summary>
    public float Size
    {
        get
        {
            return transform.localScale.x;
        }
        set
        {
            transform.localScale = new Vector3(value, value, value);
        }
    }

    BoxCollider2D mRuntimeCollider;
    BoxCollider2D runtimeCollider
    {
        get
        {
            if (mRuntimeCollider == null)
            {
                // Looked up once from the child named "RuntimeCollider", then cached.
                mRuntimeCollider = transform.Find("RuntimeCollider").GetComponent<BoxCollider2D>();
            }
            return mRuntimeCollider;
        }
    }

    public override void Run()
    {
        base.Run();

        runtimeCollider.enabled = true;
        mainCollider.enabled = false;

    }

    public override void Stop()
    {
        base.Stop();

        runtimeCollider.enabled = false;
        mainCollider.enabled = true;
    }

    #region Json

    public override JsonData WriteToJsonData()
    {
        var jsonData = base.WriteToJsonData();

        jsonData["Size"] = Size;

        return jsonData;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {

        base.ConfigWithJsonData(jsonData);

        // LitJson holds decimals as double, so the value is unboxed as double before it is
        // narrowed to float.
        Size = (float)(double)jsonData["Size"];
    }
    #endregion

    #region Editor

    CustomSlider mTrapSizeSlider;
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            if (m_IsSelected)
            {
                // The slider is built the first time the sign is selected, with a range of 1 to
                // 10; after that it is only shown or hidden.
                if (mTrapSizeSlider == null)
                {
                    mTrapSizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50, 0), 1f, 10, Size, customUiController.GetRectTransform());
                    mTrapSizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                    mTrapSizeSlider.onValueChanged.AddListener(v =>
                    {
                        Size = v.GetSliderValueOnShow();
                    });
                }

                mTrapSizeSlider.gameObject.SetActive(true);

            }
            else
            {
                if (mTrapSizeSlider != null)
                {
                    mTrapSizeSlider.gameObject.SetActive(false);
                }
            }


        }
    }
    #endregion

    public override Direction facingDirection
    {
        get
        {
            return base.facingDirection;
        }
        set
        {
            base.facingDirection = value;

            // The facing is passed to the animator as the enum's numeric value.
            animator.SetFloat("Face", (float)facingDirection);

        }
    }

}
