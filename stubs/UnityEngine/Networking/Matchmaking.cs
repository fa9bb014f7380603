// Stand-in of Unity's networking (UNet HLAPI): the match-making types the game names. There is no
// match-making service here; rooms are found through the game's own lobby web API.
// Plain replacement so the game's code runs here.
namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }
}

namespace UnityEngine.Networking.Match
{
    // A match found through the match-making service; there is none here, so none is ever made.
    public class MatchInfo
    {
    }
}
