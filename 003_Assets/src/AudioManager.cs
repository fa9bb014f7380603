/*
 * Central audio singleton that keeps master, music and sound-effect volumes as integers from 0 to
 * 100. It drives one looping AudioSource for background music, with DOTween fades, and creates a
 * temporary 2D AudioSource object for each sound effect. Clips are loaded by name from Resources
 * under Audios/BGM or Audios/SE, so enum names must match the asset names. Awake must run before
 * any caller uses instance. Music volume is pushed to the player at once, while sound-effect
 * volume is read only when an effect starts.
 */
using UnityEngine;
using DG.Tweening;

public class AudioManager : MonoBehaviour
{
    //静态变量
    public static AudioManager instance { get; set; }

    //外放变量
    public int mainVolume
    {
        get { return m_MainVolume; }
        set
        {
            // The value is clamped, then scaled to the listener's 0 to 1 range; for example, 150
            // becomes 100 and a global volume of 1.0.
            m_MainVolume = Mathf.Clamp(value, 0, 100);
            AudioListener.volume = m_MainVolume * .01f;
        }
    }
    public bool isMute
    {
        get { return AudioListener.pause; }
        // Pausing the listener pauses every playing source, music and effects alike, and leaves
        // the volume unchanged.
        set { AudioListener.pause = value; }
    }

    public int BGMVolume
    {
        get
        {
            return m_BGMVolume;
        }
        set
        {
            m_BGMVolume = Mathf.Clamp(value, 0, 100);
            m_BGMPlayer.volume = floatBGMVolume;
        }
    }

    public bool isBGMOn
    {
        get
        {
            return BGMVolume > 0;
        }
        set
        {
            // Turning music on sets full volume (100), not the level it had before it was turned
            // off.
            BGMVolume = value ? 100 : 0;
        }
    }


    public float floatBGMVolume
    {
        get
        {
            return m_BGMVolume * 0.01f;
        }
    }

    public int SEVolume
    {
        get
        {
            return m_SEVolume;
        }
        set
        {
            // The value is only stored: effects already playing keep their volume, and new ones
            // read floatSEVolume when they are created.
            m_SEVolume = Mathf.Clamp(value, 0, 100);
        }
    }

    public bool isSEOn
    {
        get
        {
            return SEVolume > 0;
        }
        set
        {
            SEVolume = value ? 100 : 0;
        }
    }

    public float floatSEVolume
    {
        get
        {
            return m_SEVolume * 0.01f;
        }
    }

    public AudioClip currentBGM
    {
        get { return m_CurrentBGM; }
    }

    private int m_MainVolume;
    private int m_BGMVolume;
    private int m_SEVolume;

    private AudioSource m_BGMPlayer;
    private AudioClip m_CurrentBGM;

    private const float K = -0.1428571f;

    void Awake()
    {
        instance = this;
        // An AudioSource already on this object is reused, otherwise one is added; it loops and
        // does not autoplay, so music starts only through PlayBGM.
        m_BGMPlayer = GetComponent<AudioSource>() != null ? GetComponent<AudioSource>() : gameObject.AddComponent<AudioSource>();
        m_BGMPlayer.loop = true;
        m_BGMPlayer.playOnAwake = false;
    }

    public void PlayBGM(AudioClip bgm, bool useFade = true, float fadeInTime = 1, float fadeOutTime = 0.25f)
    {
        // Killing the player's tweens first keeps an earlier fade from completing later and
        // overwriting the clip or volume chosen here.
        m_BGMPlayer.DOKill();
        if (useFade)
        {
            if (m_CurrentBGM != null)//上一首BGM不为空
            {
                // The old track fades out, then the clip is swapped and faded in; currentBGM
                // changes only when the fade-out finishes.
                m_BGMPlayer.DOFade(0, fadeOutTime).OnComplete(() =>
                {
                    m_BGMPlayer.clip = bgm;
                    m_BGMPlayer.Play();
                    m_BGMPlayer.DOFade(floatBGMVolume, fadeInTime);//淡入
                    m_CurrentBGM = bgm;
                });
                print("BGM切换为:" + bgm.name);
            }
            else
            {
                m_BGMPlayer.clip = bgm;
                // With no previous track, playback starts silent and fades up to the music volume.
                m_BGMPlayer.volume = 0;
                m_BGMPlayer.Play();
                m_BGMPlayer.DOFade(floatBGMVolume, fadeInTime);//淡入
                m_CurrentBGM = bgm;
                print("开始播放BGM:" + bgm.name);
            }
        }
        else
        {
            // Assigning through the setter restores the player's volume, which an earlier fade or
            // a faded StopBGM may have left at 0.
            BGMVolume = BGMVolume;//直接播放
            m_BGMPlayer.Stop();
            m_BGMPlayer.clip = bgm;
            m_CurrentBGM = bgm;
            m_BGMPlayer.Play();
            print("直接播放BGM:" + bgm.name);
        }
    }

    public void PlayBGM(BGM bgm, bool useFade = true, float fadeInTime = 1, float fadeOutTime = 0.25f)
    {
        // The path is built from the enum name, e.g. Audios/BGM/EW1_part3; if the asset is
        // missing, the method logs and returns without touching the current music.
        AudioClip bgmClip = GetAudioResource("Audios/BGM/" + bgm.ToString());
        if (bgmClip == null)
        {
            print("BGM资源路径有误");
            return;
        }
        PlayBGM(bgmClip, useFade, fadeInTime, fadeOutTime);
    }


    public void StopBGM(bool useFade = true, float fadeTime = 0.5f)
    {
        // When nothing is playing this does nothing and currentBGM is left as it was; after a
        // faded stop the player volume stays at 0.
        if (m_BGMPlayer.isPlaying)
        {
            if (useFade)
            {
                m_BGMPlayer.DOFade(0, fadeTime).OnComplete(() =>
                {
                    m_BGMPlayer.Stop();
                    m_CurrentBGM = null;
                });
            }
            else
            {
                m_BGMPlayer.Stop();
                m_CurrentBGM = null;
            }
        }
    }

    public AudioSource Play2DSE(string seName, float volume)
    {
        // The name "none" plays nothing and returns null.
        if (seName == "none")
        {
            return null;
        }
        var seClip = GetAudioResource("Audios/SE/" + seName);
        GameObject obj = new GameObject("seName");
        AudioSource audioSource = obj.AddComponent<AudioSource>();
        audioSource.clip = seClip;
        // A spatialBlend of 0 makes the source fully 2D, so the object's position does not change
        // its loudness.
        audioSource.spatialBlend = 0;//设置2D
        audioSource.volume = volume;
        audioSource.Play();
        if (seClip != null)
        {
            // The temporary object is destroyed once the clip's length has elapsed.
            Destroy(obj, seClip.length);
        }
        return audioSource;
    }
    public AudioSource Play2DSE(SE se)
    {
        return Play2DSE(se.ToString(), floatSEVolume);
    }

    public AudioSource Play2DSEAtPoint(SE se, Vector2 point)
    {
        // A game camera must be in the scene; otherwise the method logs and returns null.
        if (GameCamera.instance == null)
        {
            MonoBehaviour.print("场景中没有游戏相机，无法调用该方法");
            return null;
        }
        Vector2 cameraPos = GameCamera.instance.cameraPos;
        float finalVolume = GetVolumeByPoint(cameraPos, point);
        return Play2DSE(se.ToString(), finalVolume);
    }

    public static float GetVolumeByPoint(Vector2 cameraPos, Vector2 point)
    {
        float dis = Vector2.Distance(point, cameraPos);
        // Volume falls linearly with distance from the camera, is clamped to 0 to 1, then scaled
        // by the effect volume. At distance 0 with an SE volume of 50, the result is 1 × 0.5 =
        // 0.5; far enough away it reaches 0.
        float percent = K * dis + 1;
        percent = Mathf.Clamp01(percent) * instance.floatSEVolume;
        return percent;
    }

    public static AudioClip GetAudioResource(string resPath)
    {
        return Resources.Load<AudioClip>(resPath);
    }

    public static AudioClip GetSEWithEnum(SE seEnum)
    {
        return GetAudioResource("Audios/SE/" + seEnum.ToString());
    }
}
