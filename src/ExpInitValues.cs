/*
 * Serializable experience rewards for kills, assists and the whole team, each split into a
 * base-level field and a per-level field.
 */
using System;

[Serializable]
public class ExpInitValues
{
    public int expForBaseLvlKill;
    public int expPerLvlKill;
    public int expForBaseLvlAssist;
    public int expPerLvlAssist;
    public int expForBaseLvlAllTeam;
    public int expPerLvlAllTeam;
}
