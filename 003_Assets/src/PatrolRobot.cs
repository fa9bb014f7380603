/*
 * Drives a patrolling robot whose size can be edited and whose animation faces along its route. It
 * reuses the base class's route movement and sets waiting time at points to zero. While patrolling
 * it sets the animator's movement floats to the nearest of four directions. Run and Stop turn its
 * colliders and animator on and off. It also saves its uniform scale and shows a size slider while
 * selected.
 */
using System;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;


public class PatrolRobot : PatrolComponentBase
{
    private BoxCollider2D m_RuntimeCollider;

    private BoxCollider2D mRuntimeDamageCollider;


    private float m_Xmovement;

    private float m_Ymovement;
    /// <summary>
    /// Scale is kept uniform on all three axes, so reading x gives the size.
    /// </summary>
    public float Size
    {
        get { return transform.localScale.x; }
        set { transform.localScale = new Vector3(value, value, value); }
    }

    BoxCollider2D runtimeCollider
    {
        get
        {
            // Child colliders are found by name on first use and cached.
            if (m_RuntimeCollider == null)
                m_RuntimeCollider = transform.Find("RuntimeCollider").GetComponent<BoxCollider2D>();
            return (m_RuntimeCollider);
        }
    }

	BoxCollider2D runtimeDamageCollider {
		get {
            if (mRuntimeDamageCollider == null)
                mRuntimeDamageCollider = transform.Find("RuntimeDamageCollider").GetComponent<BoxCollider2D>();
            return mRuntimeDamageCollider;
		}
	}

	protected override void Awake()
	{
		base.Awake();
        // Set after base.Awake and before Run copies it, so the robot never waits at a path point.
        stayTimePerPoint = 0;
	}

    private bool CheckCanUpdate()
    {
        return true;
    }

    private void Update()
    {
        
        if (CheckCanUpdate())
        {
            
            // Facing is recomputed only every m_UpdateRate-th frame (6 by default).
            if (m_patrolPathSet != null && m_patrolPathSet.startPartol && UnityEngine.Time.frameCount % m_UpdateRate == 0)
            {
                m_Xmovement = 0;
                m_Ymovement = 0;

                Vector3 dir = m_patrolPathSet.m_Direction;
                // The +90 offset is applied before cos/sin; with z = 0 the angle is 90°, giving X
                // = 0 and Y = 1.
                float angle = TelvaTix.GetTrue2DEulerAngles(dir).z + 90;
                angle = angle * Mathf.Deg2Rad;
                m_Xmovement = Mathf.Cos(angle);
                m_Ymovement = Mathf.Sin(angle);
                
                // Snaps to the stronger axis; on a tie Y wins, so the animator only ever gets one
                // of four directions.
                if (Mathf.Abs(m_Xmovement) > Mathf.Abs(m_Ymovement) )
                {
                    m_Xmovement = m_Xmovement>0?1:-1;
                    m_Ymovement = 0;
                }
                else
                {
                    m_Ymovement = m_Ymovement > 0 ? 1 : -1;
                    m_Xmovement = 0;
                }

                this.animator.SetFloat("XMovement", m_Xmovement);
                this.animator.SetFloat("YMovement", m_Ymovement);
            }
        }
    }


    public override void Run()
    {
        base.Run();
        runtimeDamageCollider.enabled = true;

        runtimeCollider.enabled = true;
        this.animator.enabled = true;
    }

    public override void Stop()
    {
        base.Stop();

        runtimeCollider.enabled = false;
        runtimeDamageCollider.enabled = false;


        this.animator.enabled = false;
    }

    public override JsonData WriteToJsonData()
    {
        JsonData jsonData = base.WriteToJsonData();
        // Stored as double because LitJson reads numbers back as double; ConfigWithJsonData casts
        // back.
        jsonData["Size"] = (double)Size;
        return jsonData;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // Older data without "Size" leaves the current scale unchanged.
        try
        {
            Size = (float)(double)jsonData["Size"];
        }
        catch
        {
        }
    }
    CustomSlider m_SizeSlider;
    CustomSlider sizeSlider
    {
        get
        {
            if (m_SizeSlider == null)
            {
                m_SizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50, 0.0f), 1, 10, Size, customUiController.GetRectTransform());
                m_SizeSlider.displayStyle = SliderDisplayStyle.Decimal;

                m_SizeSlider.onValueChanged.AddListener((v) =>
                {
                    Size = TelvaTix.GetSliderValueOnShow(v);

                });
            }

            return m_SizeSlider;
        }
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            sizeSlider.gameObject.SetActive(m_IsSelected);
        }
    }



    int m_UpdateRate = 6;
}
