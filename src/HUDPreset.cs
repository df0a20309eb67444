using System;

/// <summary>
/// A HUD layout preset as listed in the init data; InitDataManager only keeps the list.
/// </summary>
[Serializable]
public class HUDPreset
{
}
