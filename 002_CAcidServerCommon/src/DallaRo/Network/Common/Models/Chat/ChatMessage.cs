/*
 * Converts a chat message to and from its one-line text form. ToMsgString writes the header name,
 * the level, and the Base64 name and body separated by spaces, and the byte constructor reads such
 * a line back into the four fields.
 */
using System;
using System.Text;
using DallaRo.Network.Common.Defines.Chat;

namespace DallaRo.Network.Common.Models.Chat
{
    /// <summary>
    /// 聊天消息。发送与接收用同一种格式：一行UTF-8文本
    /// "消息头 等级 Base64(用户名) Base64(内容)\r\n"，消息头为命令名。
    /// </summary>
    public class ChatMessage
    {
        public MessageHeader msgHeader;
        public string userName;
        public ushort userLevel;
        public string msgBody;

        public ChatMessage(MessageHeader msgHeader, string userName, ushort userLevel, string msgBody)
        {
            this.msgHeader = msgHeader;
            this.userName = userName;
            this.userLevel = userLevel;
            this.msgBody = msgBody;
        }

        public ChatMessage(byte[] bytes)
        {
            string line = Encoding.UTF8.GetString(bytes);
            // Only the first line counts; anything after its first CR or LF, such as a second
            // message, is dropped.
            int end = line.IndexOfAny(new[] { '\r', '\n' });
            if (end >= 0)
                line = line.Substring(0, end);

            string[] parts = line.Split(' ', 4);
            if (parts.Length < 4)
                throw new FormatException("Not a chat message: " + line);

            // Header names match case-sensitively; an unknown name, a level over 65535 or bad
            // Base64 throws instead of returning.
            msgHeader = (MessageHeader)Enum.Parse(typeof(MessageHeader), parts[0]);
            userLevel = ushort.Parse(parts[1]);
            userName = Encoding.UTF8.GetString(Convert.FromBase64String(parts[2]));
            msgBody = Encoding.UTF8.GetString(Convert.FromBase64String(parts[3]));
        }

        public string ToMsgString()
        {
            // Example: (USER, "a", 1, "hi") gives "USER 1 YQ== aGk=\r\n"; Base64 keeps spaces out
            // of the fields, and a null name or body is sent as an empty field.
            return msgHeader + " " + userLevel + " " + ToBase64(userName) + " " + ToBase64(msgBody) + "\r\n";
        }

        private static string ToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
