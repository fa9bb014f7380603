/*
 * Sets an Image's sprite to the entry matching L10NManager.currentLanguage and falls back to the
 * first entry. Start subscribes to language changes and OnDestroy unsubscribes. An empty list logs
 * an error and returns before subscribing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 多语言图片，用于不同环境下不同的图片显示
/// </summary>
public class L10NImage : MonoBehaviour {
    [System.Serializable]
    public class L10Sprite
    {
        /// <summary>
        /// Compared for equality with L10NManager.instance.currentLanguage.
        /// </summary>
        public string l10nKey;
        public Sprite sprite;
    }

    public List<L10Sprite> sprites = new List<L10Sprite>();

    private UnityEngine.UI.Image m_Image;

    // Use this for initialization
    void Start () {
        if(sprites.Count <= 0)
        {
            Debug.LogError("L10NImage数目为空");
            return;
        }

        m_Image = GetComponent<UnityEngine.UI.Image>();
        UpdateSprite();

        L10NManager.instance.OnLanguageChange += OnLanguageChange;
    }

    private void OnLanguageChange(string languageName)
    {
        UpdateSprite();
    }

    public void UpdateSprite()
    {
        // The first matching entry wins. With no match, sprites[0] is used, which Start has
        // checked exists.
        L10Sprite sprite = sprites.Find(s => s.l10nKey == L10NManager.instance.currentLanguage);
        if(sprite == null)
        {
            sprite = sprites[0];
        }
        m_Image.sprite = sprite.sprite;
    }

    private void OnDestroy()
    {
        L10NManager.instance.OnLanguageChange -= OnLanguageChange;
    }
}
