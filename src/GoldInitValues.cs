/*
 * The same kill, assist and team reward split as the experience values, given in gold as floats.
 */
using System;

[Serializable]
public class GoldInitValues
{
    public float goldForBaseLvlKill;
    public float goldPerLvlKill;
    public float goldForBaseLvlAssist;
    public float goldPerLvlAssist;
    public float goldForBaseLvlAllTeam;
    public float goldPerLvlAllTeam;
}
