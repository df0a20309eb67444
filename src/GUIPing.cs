using Assets._Client;
using UnityEngine;

/// <summary>
/// A ping marker on the HUD (HUDPings). SetType sets the team and the ping it stands for;
/// IsPinged shows or hides the marker.
/// </summary>
public class GUIPing : MonoBehaviour
{
    private Transform trans;
    private bool isPinged;

    public Team Team { get; private set; }
    public PingType Type { get; private set; }

    public Transform Trans
    {
        get
        {
            if (trans == null)
                trans = transform;
            return trans;
        }
    }

    public bool IsPinged
    {
        get { return isPinged; }
        set
        {
            isPinged = value;
            gameObject.SetActive(value);
        }
    }

    public void SetType(Team team, PingType type)
    {
        Team = team;
        Type = type;
    }
}
