using Assets._Client;
using UnityEngine;

/// <summary>
/// The sounds and art-side parts that the code reaches on what it creates: each skill package's
/// sound events (the codes its skill's code plays), a hero's voice under it, and each team's
/// teleport to the conquest points on the Classic map. Sounds are blank: nothing is heard.
/// </summary>
public static partial class ProgramStart
{
    /// <summary>
    /// A skill package's name, then the sound codes its skill's code plays besides the start sound
    /// every skill plays; a looping sound's code is last, after the word "loop".
    /// </summary>
    static readonly string[][] SkillSoundCodes =
    {
        new[] { "WayOfSword", "WayOfSwordDash", "WayOfSwordFinalDash" },
        new[] { "WayOfSigns", "WayOfSign1", "WayOfSign1Enhanced", "WayOfSign2", "WayOfSign2Enhanced" },
        new[] { "WayOfAlchemy", "WayOfAlchemy", "WayOfAlchemyEnhanced" },
        new[] { "LifeForceLeech", "loop", "SuccubAuraShoot" },
        new[] { "StoneToss", "BulletRelease", "BulletHit" },
        new[] { "Hailstorm", "HailstormColdExplosion" },
        new[] { "Garotte", "AutoAttackHit" },
    };

    /// <summary>
    /// The package's sound events, one a code, each a blank sound of a second.
    /// </summary>
    static void SkillSounds(SkillDataPackage package)
    {
        package.sounds = new SkillDataPackage.SoundsPackage();
        string[] row = System.Array.Find(SkillSoundCodes, codes => codes[0] == package.name) ?? new[] { package.name };
        bool loop = false;
        for (int i = 0; i < row.Length; i++)
        {
            string code = i == 0 ? "StartSkill" : row[i];
            if (code == "loop")
            {
                loop = true;
                continue;
            }
            var sound = Child(package.gameObject, package.name + "Sound" + code).AddComponent<SkillAudioEvent>();
            sound.eventCode = (SkillAudioEventCode)System.Enum.Parse(typeof(SkillAudioEventCode), code);
            sound.audioEvent = new AudioEvent { m_Length = 1f, m_Loop = loop };
            package.sounds.skillEvents.Add(sound);
        }
    }

    /// <summary>
    /// A hero's voice: the audio object under the hero, one blank line of each kind.
    /// </summary>
    static void HeroVoice(GameObject hero)
    {
        var voice = Child(hero, "Audio").AddComponent<AudioEntity>();
        voice.attackEvents = new[] { new AudioEvent { m_Length = 1f } };
        voice.castEvents = new[] { new AudioEvent { m_Length = 1f } };
        voice.deathEvents = new[] { new AudioEvent { m_Length = 1f } };
        voice.commandEvents = new[] { new AudioEvent { m_Length = 1f } };
        voice.teleportEvents = new[] { new AudioEvent { m_Length = 1f } };
        voice.simpleShootEvents = new[] { new AudioEvent { m_Length = 1f } };
    }

    /// <summary>
    /// Beside each team's base, a teleport that sends the team's units standing on it to the
    /// conquest point the team captured, with the effect it shows while it does.
    /// </summary>
    static void ConquestTeleports()
    {
        foreach (Team team in new[] { Team.West, Team.East })
        {
            var teleport = new GameObject("ConquestTeleport" + team).AddComponent<ConquestTransportTeleport>();
            teleport.transform.position = new Vector3(8f, 0f, 46f * Side(team));
            teleport.team = team;
            teleport.teleportType = TeleportType.Default;
            GameObject effect = Child(teleport.gameObject, "TeleportActive");
            effect.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
            effect.SetActive(false);
        }
    }
}
