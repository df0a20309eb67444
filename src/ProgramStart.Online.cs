using UnityEngine;

/// <summary>
/// Online play's part of the program's start: the host started with "headless" runs the program
/// as the headless master, a component of the main scene that reads the host's arguments.
/// </summary>
public static partial class ProgramStart
{
    /// <summary>Set by the host when its arguments begin with "headless".</summary>
    public static bool Headless;

    static void HeadlessMaster()
    {
        if (Headless)
            new GameObject("HeadlessMasterClient").AddComponent<HeadlessMasterClient>();
    }
}
