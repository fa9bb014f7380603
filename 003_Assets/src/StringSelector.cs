/*
 * Shows the option at m_Index in a label, or empty text when there are no options.
 */
using UnityEngine;
using UnityEngine.UI;

public class StringSelector : SelectorBase<string>
{
    [SerializeField]
    protected Text m_DisplayLabel;
    
    public override void RefreshShownValue()
    {
        string _Value = string.Empty;
        if (m_Options.Count > 0)
        {
            _Value = m_Options[m_Index];
        }
        m_DisplayLabel.text = _Value;
    }

}
