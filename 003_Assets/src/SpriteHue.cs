/*
 * Sets a _Hue value on this sprite through a material property block, and this works in edit mode
 * too.
 */
using UnityEngine;

// 要想正常显示，必须指定材质Shader为 Custom/SpriteHue
[ExecuteInEditMode]
public class SpriteHue : MonoBehaviour
{
    [SetProperty("hue")]
    [SerializeField]
    private float m_Hue;

    private SpriteRenderer m_SpriteRenderer;

    public float hue
    {
        get
        {
            return m_Hue;
        }
        set
        {
            m_Hue = value;

            // Clamped to [0, 1], so 1.4 stores 1 and -0.2 stores 0.
            if (m_Hue > 1)
            {
                m_Hue = 1;
            }

            if (m_Hue < 0)
            {
                m_Hue = 0;
            }

            // A new block replaces any block set before on this renderer.
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.SetFloat("_Hue", hue);

            spriteRenderer.SetPropertyBlock(block);
        }
    }

    private SpriteRenderer spriteRenderer
    {
        // The renderer is looked up on first use and then cached.
        get { return m_SpriteRenderer ?? (m_SpriteRenderer = GetComponent<SpriteRenderer>()); }
    }
}
