/*
 * Drives the talk portrait UI. StartTalk and EndTalk fire Birth, Continue or Death on the border
 * and character animators, and a new head portrait controller is loaded only when the speaker
 * changes. Update adds random eye blinks and, every few frames, a random signal strength. That
 * strength sets the border's SignPower and the noise overlay's alpha and speed.
 */
using UnityEngine;

public class TalkPortraitUIController : MonoBehaviour
{
    public Animator m_BorderAnimator;
    public Animator m_CharacterAnimator;

    /// <summary>
    /// Frames between signal changes; must be above zero, because Update takes Time.frameCount
    /// modulo it.
    /// </summary>
    public int signChangeRate = 10;

    public float blinkMinInterval = 0.5f;
    public float blinkEyeChance = 0.2f;

    float timer;

    CharacterModel currentCharacterModel;
    bool hasChangeCharacter = true;

    Animator m_NoiseAnimator;
    CanvasGroup m_NoiseCanvasGroup;

    float signPower;

    void Start()
    {
        // The noise animator must sit at ChatBorder/Noise under this object and carry a
        // CanvasGroup.
        m_NoiseAnimator = transform.Find("ChatBorder/Noise").GetComponent<Animator>();
        m_NoiseCanvasGroup = m_NoiseAnimator.GetComponent<CanvasGroup>();
    }

    void SetCharacterModel(CharacterModel character)
    {
        hasChangeCharacter = true;
        // Compares by reference: passing the same CharacterModel object again keeps the loaded
        // controller, and StartTalk plays Continue instead of Birth.
        if (currentCharacterModel == character)
            hasChangeCharacter = false;
        currentCharacterModel = character;
        LoadCharacterModelAnimator();
    }

    void LoadCharacterModelAnimator()
    {
        if (hasChangeCharacter)
        {
            // Loads from Resources at "HeadPortraitController/" plus the character's
            // HeadPortraitPath.
            m_CharacterAnimator.runtimeAnimatorController =
                Resources.Load<RuntimeAnimatorController>("HeadPortraitController/" + currentCharacterModel.HeadPortraitPath);
        }
    }

    public void StartTalk(CharacterModel character)
    {
        SetCharacterModel(character);
        m_BorderAnimator.SetBool("Death", false);
        m_CharacterAnimator.SetBool("Death", false);
        if (hasChangeCharacter)
        {
            m_BorderAnimator.SetTrigger("Birth");
            m_CharacterAnimator.SetTrigger("Birth");
        }
        else
        {
            m_BorderAnimator.SetTrigger("Continue");
            m_CharacterAnimator.SetTrigger("Continue");
        }
    }

    public void EndTalk()
    {
        m_BorderAnimator.SetTrigger("Death");
        m_CharacterAnimator.SetTrigger("Death");
    }

    void Update()
    {
        timer += Time.deltaTime;
        // With the defaults, a check happens about every 0.5 s and passes 20% of the time, so a
        // blink comes roughly every 2.5 s on average.
        if (timer > blinkMinInterval)
        {
            timer = 0;
            //眨眼
            if (Random.value < blinkEyeChance)
            {
                m_CharacterAnimator.SetTrigger("BlinkEye");
            }
        }
        //设置信号值
        if (!gameObject.activeInHierarchy)
            return;
        if (Time.frameCount % signChangeRate == 0)
        {
            // SignPower ranges from 0 to 1.25. For example, signPower 0.2 gives SignPower 0.25,
            // noise alpha 0.8 and noise speed 0.8, so a weaker signal gives stronger, faster
            // noise.
            signPower = Random.value;
            m_BorderAnimator.SetFloat("SignPower", signPower * 1.25f);
            //信号强度低时获得噪点
            m_NoiseCanvasGroup.alpha = 1 - signPower;
            m_NoiseAnimator.speed = 1 - signPower;
        }
    }
}
