/*
 * Singleton explosion effect. Awake publishes the instance, Start caches the Animator and hides
 * the object, and Show and Hide toggle it. isShow tells listeners such as BoomEffectAudio whether
 * an enable came from Show.
 */
using UnityEngine;

public class BoomEffect : MonoBehaviour
{
    Animator m_Animator;
    public static BoomEffect instance { get; private set; }
    public bool isShow { get; private set; }
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        m_Animator = GetComponent<Animator>();
        gameObject.SetActive(false);
    }

    public void Show()
    {
        // Set before SetActive(true), so OnEnable handlers on the activated object already see
        // true. Show needs Start to have run first, because m_Animator is cached there.
        isShow = true;
        gameObject.SetActive(true);
        m_Animator.SetTrigger("Boom");
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        isShow = false;
    }
}
