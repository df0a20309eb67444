/*
 * Keeps at most one looping aura sound per hero in a static table keyed by hero Id and shared by
 * every caller. PlayAuraSound does nothing if that hero already has a sound, and StopAuraSound
 * stops the sound and removes its entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableSkills
{
    public class SuccubSkillSupport
    {
        public static Hashtable emitters;

        public static void PlayAuraSound(IHeroControllable hero, Skill skillParent)
        {
            if (emitters == null) emitters = new Hashtable();
            if (emitters.ContainsKey(hero.Id)) return;

            AudioEvent auraEvent = skillParent.GetAudioEvent(SkillAudioEventCode.SuccubAuraShoot);
            // Infinite duration: the sound lasts until StopAuraSound stops it.
            AudioEmitterManaged emitter = Singleton<AudioManager>.instance.PlaySpecialEvent(hero, auraEvent, hero.Trans, float.PositiveInfinity);
            emitters[hero.Id] = emitter;
        }

        public static void StopAuraSound(IHeroControllable hero, Skill skillParent)
        {
            if (emitters == null)
            {
                emitters = new Hashtable();
                return;
            }

            // The Hashtable indexer returns null for a missing Id, so this is a no-op when no
            // sound is playing.
            AudioEmitterManaged emitter = emitters[hero.Id] as AudioEmitterManaged;
            if (emitter != null)
            {
                emitter.StopPlaying();
                emitters.Remove(hero.Id);
            }
        }
    }
}
