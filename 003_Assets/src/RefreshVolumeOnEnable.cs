/*
 * Sets the sibling AudioSource's volume to the current sound-effect volume each time the object is
 * enabled.
 */
using UnityEngine;

/// <summary>
/// 显示时刷新音量大小
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class RefreshVolumeOnEnable : MonoBehaviour
{
    AudioSource m_Source;

    void Awake()
    {
        m_Source = GetComponent<AudioSource>();
    }
    void OnEnable()
    {
        m_Source.volume = AudioManager.instance.floatSEVolume;
    }
}
