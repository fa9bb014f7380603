/*
 * Chat text colours as 0xRRGGBB values, which GetHtmlColorString writes out as hex colour tags.
 */
namespace DallaRo.Network.Common.Defines.Chat
{
    /// <summary>
    /// 聊天文字颜色，值为RGB
    /// </summary>
    public enum MessageColor
    {
        USER_NAME = 0x3BA7FF,
        MESSAGE = 0xFFFFFF,
        OFFICAL_ANNOUNCEMENT = 0xFF9900,
        SYSTEM = 0xAAAAAA
    }
}
