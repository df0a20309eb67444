/*
 * Remembers the latest bullet spawned by skill 1 and, on Activate, force-explodes it to end that
 * bullet's effect early; PostInitialize must run first to hook the spawn event.
 */
using UnityEngine;

namespace ScriptableSkills
{
    public class StopLifeLeech : ScriptableSkill
    {
        BulletEffect lastLeechBullet;

        public override void PostInitialize()
        {
            base.PostInitialize();
            hero.GetSkill(1).onCurrentBulletSpawn += OnLeechBulletSpawn;
        }

        private void OnLeechBulletSpawn(BulletEffect bullet)
        {
            lastLeechBullet = bullet;
        }

        public override bool Activate()
        {
            if (lastLeechBullet != null)
            {
                lastLeechBullet.ForceExplode();
            }
            return true;
        }
    }
}
