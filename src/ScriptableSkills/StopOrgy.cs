/*
 * Remembers the latest bullet spawned by skill 2 and, on Activate, force-explodes it to end that
 * bullet's effect early; PostInitialize must run first to hook the spawn event.
 */
using UnityEngine;

namespace ScriptableSkills
{
    public class StopOrgy : ScriptableSkill
    {
        BulletEffect lastUltiBullet;

        public override void PostInitialize()
        {
            base.PostInitialize();
            hero.GetSkill(2).onCurrentBulletSpawn += OnUltiBulletSpawn;
        }

        private void OnUltiBulletSpawn(BulletEffect bullet)
        {
            lastUltiBullet = bullet;
        }

        public override bool Activate()
        {
            if (lastUltiBullet != null)
            {
                lastUltiBullet.ForceExplode();
            }
            return true;
        }
    }
}
