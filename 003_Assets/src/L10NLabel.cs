/*
 * Sets the sibling Text's font and string from L10NManager by key at Start, then re-applies both
 * on every language-change event until the object is destroyed. It needs L10NManager.instance to
 * be assigned before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class L10NLabel : MonoBehaviour
{
    public string key;

    Text m_Label;

    // Use this for initialization
    void Start()
    {
        m_Label = GetComponent<Text>();
        SetText();

        L10NManager.instance.OnLanguageChange += OnLanguageChange;
    }

    void OnLanguageChange(string languageName)
    {
        SetText();
    }

    public void SetText()
    {
        m_Label.font = L10NManager.instance.currentFont;
        string text = L10NManager.instance[key];
        // An empty result leaves the previous text in place, but the font is still replaced. A key
        // missing from the active file throws from the manager's indexer.
        if (!string.IsNullOrEmpty(text))
        {
            m_Label.text = text;
        }
    }

    void OnDestroy()
    {
        L10NManager.instance.OnLanguageChange -= OnLanguageChange;
    }
}
