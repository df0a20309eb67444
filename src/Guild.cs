/*
 * Serializable data record for a guild's name, tag, icon and ranking.
 */
using System;
using UnityEngine;

[Serializable]
public class Guild
{
    public string name;
    public string tag;
    public Texture2D icon;
    public int rankPoints;
    public int rankPlace;
}
