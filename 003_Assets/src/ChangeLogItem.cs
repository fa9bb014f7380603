/*
 * Fills one change-log row's version, time and info labels whenever a ChangeLog is assigned to its
 * write-only model.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 更新日志列表中的一项
/// </summary>
public class ChangeLogItem : MonoBehaviour
{
    public Text versionCodeLabel;
    public Text timeLabel;
    public Text infoLabel;

    public ChangeLog model
    {
        set
        {
            versionCodeLabel.text = value.versionCode;
            timeLabel.text = value.GetTimeString();
            infoLabel.text = value.info;
        }
    }
}
