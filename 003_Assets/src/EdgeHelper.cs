/*
 * Turns an outline on or off by swapping the SpriteRenderer's shared material between edgeMaterial
 * and the material it started with.
 */
using UnityEngine;

/// <summary>
/// 可交互对象的描边：开启时把精灵换成描边材质，关闭时换回原材质
/// </summary>
public class EdgeHelper : MonoBehaviour
{
    public Material edgeMaterial;

    SpriteRenderer m_SpriteRenderer;
    Material m_DefaultMaterial;

    void Awake()
    {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        // The starting material is stored once in Awake, so switching the edge off restores
        // exactly that material.
        m_DefaultMaterial = m_SpriteRenderer.sharedMaterial;
    }

    public void SetEdgeState(bool isOn)
    {
        m_SpriteRenderer.sharedMaterial = isOn ? edgeMaterial : m_DefaultMaterial;
    }
}
