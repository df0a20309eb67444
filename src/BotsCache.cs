using UnityEngine;

/// <summary>
/// Per-match store that BotManager sets up beside itself when a match is prepared, for what its
/// bots share.
/// </summary>
public class BotsCache : MonoBehaviour
{
    public BotsCache Initialize()
    {
        return this;
    }
}
