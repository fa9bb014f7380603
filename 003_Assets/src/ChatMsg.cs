using UnityEngine.Networking;

/// <summary>
/// Room chat message sent by the host to every player.
/// </summary>
public class ChatMsg : MessageBase
{
    public string sender;
    public ChatType type;
    public string msgBody;

    public ChatMsg()
    {
    }

    public ChatMsg(string sender, ChatType type, string msgBody)
    {
        this.sender = sender;
        this.type = type;
        this.msgBody = msgBody;
    }
}
