using UnityEngine.Networking;

/// <summary>
/// Game message between host and clients: a short command in body, with its data as json.
/// </summary>
public class GameMsg : MessageBase
{
    public string body;
    public string json;

    public GameMsg()
    {
    }

    public GameMsg(string body)
    {
        this.body = body;
    }

    public GameMsg(string body, string json)
    {
        this.body = body;
        this.json = json;
    }
}
