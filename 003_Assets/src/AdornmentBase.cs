/*
 * Base class for decorations that can be resized uniformly and flipped horizontally. Both values
 * are saved to JSON and edited with a size slider and a flip toggle, built on first access and
 * shown while selected. While running, the main collider is swapped for a child "RuntimeCollider"
 * when one exists, and if randomAnimation is set, DoRandomIdle is invoked every six seconds. Stop
 * undoes both.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;


public class AdornmentBase : ComponentBase
{
    public bool randomAnimation = true;
    public float commonUpdateChance = 0.3f;

    /// <summary>
    /// updateChance is copied from commonUpdateChance in Start, so changes made in the inspector
    /// before Start take effect.
    /// </summary>
    protected float updateChance;
    private const int commonUpdateRate = 600;
    protected int updateRate = 600;

    protected Collider2D m_RuntimeCollider;


    private CustomToggle m_FlipToggle;
    protected bool m_IsFlip = false;
    protected CustomSlider m_SizeSlider;


    protected virtual void Start()
    {
        isAdornment = true;
        updateChance = commonUpdateChance;
    }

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

    /// <summary>
    /// Returns without acting when random animation is off, there is no animator, or the object
    /// isn't visible. It fires "Idle" only if the controller defines that trigger. Random.Range
    /// with int arguments excludes the maximum, so the delay is a whole 0, 1, 2 or 3 seconds.
    /// </summary>
    public void DoRandomIdle()
    {
        if (!randomAnimation || animator == null || !isVisible)
        {
            return;
        }
        if (UnityExtendAPI.IsParameterExist(animator, AnimatorControllerParameterType.Trigger, "Idle"))
        {
            float delayTime = UnityEngine.Random.Range(0, 4);
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(delayTime, () =>
            {
                animator.SetTrigger("Idle");
            }));
        }
    }

    /// <summary>
    /// Plays "Win" only when the component reports a win animation and the controller defines the
    /// trigger.
    /// </summary>
    public override void OnWinAnimationBegin()
    {
        if (!hasWinAnimation || animator == null)
        {
            return;
        }

        if (UnityExtendAPI.IsParameterExist(animator, AnimatorControllerParameterType.Trigger, "Win"))
        {
            animator.SetTrigger("Win");
        }
    }

    /// <summary>
    /// Returns null when there is no "RuntimeCollider" child. Only a found collider is cached, so
    /// while the child is missing, each access searches again.
    /// </summary>
    protected Collider2D runtimeCollider
    {
        get
        {
            if (m_RuntimeCollider == null)
            {
                var rcTransform = transform.Find("RuntimeCollider");
                if (rcTransform != null)
                {
                    m_RuntimeCollider = rcTransform.GetComponent<Collider2D>();
                }
            }
            return m_RuntimeCollider;
        }
    }

    public override JsonData WriteToJsonData()
    {
        JsonData jd = base.WriteToJsonData();

        jd["Size"] = (double)Size;
        jd["Flip"] = isFlip;

        return jd;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // Any failure here is ignored. If "Size" is missing, nothing changes; if only "Flip" is
        // missing, Size is applied and the flip is kept.
        try
        {
            Size = (float)(double)jsonData["Size"];
            isFlip = (bool)jsonData["Flip"];
        }
        catch (System.Exception)
        {

        }
    }

    protected CustomToggle FlipToggle
    {
        get
        {
            if (m_FlipToggle == null)
            {
                m_FlipToggle = CommonTools.CreateToggle("反向", Vector3.zero, isFlip, customUiController.GetRectTransform());
                m_FlipToggle.onValueChanged.AddListener((isOn) =>
                {
                    isFlip = isOn;
                });
            }
            return m_FlipToggle;
        }
    }

    /// <summary>
    /// Setting the flag also mirrors the sprite through spriteRenderer.flipX.
    /// </summary>
    public virtual bool isFlip
    {
        get
        {
            return m_IsFlip;
        }
        set
        {
            m_IsFlip = value;

            spriteRenderer.flipX = m_IsFlip;
        }
    }

    protected CustomSlider sizeSlider
    {
        get
        {
            if (m_SizeSlider == null)
            {
                m_SizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50, 0), 1, 10, Size, customUiController.GetRectTransform());
                m_SizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_SizeSlider.onValueChanged.AddListener((v) =>
                {
                    Size = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_SizeSlider;
        }
    }

    /// <summary>
    /// Reading sizeSlider and FlipToggle creates them the first time selection changes.
    /// </summary>
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            sizeSlider.gameObject.SetActive(value);
            FlipToggle.gameObject.SetActive(value);
        }
    }

    public override void Run()
    {
        base.Run();

        // Swaps to the runtime collider only when the child exists; otherwise the main collider
        // stays on.
        if (runtimeCollider != null)
        {
            mainCollider.enabled = false;
            runtimeCollider.enabled = true;
        }

        if(randomAnimation)
        {
            // Starts at once, then repeats every 6 seconds; Stop cancels it by the same method
            // name.
            InvokeRepeating("DoRandomIdle", 0, 6);
        }
        
    }

    public override void Stop()
    {
        base.Stop();

        CancelInvoke("DoRandomIdle");

        if (runtimeCollider != null)
        {
            mainCollider.enabled = true;
            runtimeCollider.enabled = false;
        }
    }
}
