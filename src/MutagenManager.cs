using System.Collections.Generic;
using Assets._Mutagens.New;
using UnityEngine;

/// <summary>
/// Knows the mutagens of the game and turns a player's packed mutagen list (ids separated by ';')
/// back into mutagens.
/// </summary>
public class MutagenManager : MonoBehaviour
{
    public static MutagenManager instance;

    public List<Mutagen> mutagens = new List<Mutagen>();

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// One entry per packed id, in order; an id that names no known mutagen gives null.
    /// </summary>
    public List<Mutagen> UnPackMutagens(string packed)
    {
        List<Mutagen> result = new List<Mutagen>();
        if (string.IsNullOrEmpty(packed))
            return result;
        foreach (string part in packed.Split(';'))
        {
            string id = part.Trim();
            if (id.Length == 0)
                continue;
            result.Add(mutagens.Find(m => m != null && m.id != null && m.id.Value == id));
        }
        return result;
    }
}
