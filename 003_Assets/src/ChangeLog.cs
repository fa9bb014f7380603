/*
 * Holds one version change-log entry and formats its timestamp either as a sortable string inside
 * an array or as a display string.
 */
using System;

/// <summary>
/// 更新日志
/// </summary>
public class ChangeLog
{
    /// <summary>
    /// 版本号
    /// </summary>
    public string versionCode;
    /// <summary>
    /// 提交更新日志的时间
    /// </summary>
    public DateTime time;

    /// <summary>
    /// 更新内容 (换行使用\n)
    /// </summary>
    public string info;

    public ChangeLog(string code,DateTime time, string info) {
        this.versionCode = code;
        this.time = time;
        this.info = info;
    }

    /// <summary>
    /// Stamps the entry with the current local time when no time is given.
    /// </summary>
    public ChangeLog(string code, string info) {
        this.versionCode = code;
        this.info = info;
        this.time = DateTime.Now;
    }

    public string[] ToStringArray() {
        // The "s" pattern yields a sortable date-time with no time zone.
        return new string[] { versionCode, time.ToString("s"), info };
    }

    public string GetTimeString() {
        return time.ToString("yyyy年MM月dd日 HH:mm:ss");
    }
}
