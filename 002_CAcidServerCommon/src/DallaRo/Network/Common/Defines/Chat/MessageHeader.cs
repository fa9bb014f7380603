/*
 * Chat command names; ChatMessage sends and parses them by member name.
 */
namespace DallaRo.Network.Common.Defines.Chat
{
    /// <summary>
    /// 聊天消息头
    /// </summary>
    public enum MessageHeader
    {
        USER,
        ADMINISTRATOR,
        UPDATE_PUBLICIP
    }
}
