/*
 * A dagger projectile that affects only enemy heroes: Activate evaluates damage and the silence
 * duration for the cast, and OnBulletHit then applies 3 seconds of bleeding, the silence and the
 * damage, in that order. The boosts are built once in Initialize and shared by every hit, so the
 * silence duration set by one cast holds for all hits until the next cast.
 */
namespace ScriptableSkills
{
    using Assets._Controllable.BasicEntity;
    using Assets._Controllable._EntityPreferences;
    using UnityEngine;

    public class SilencingDagger : ScriptableSkill
	{
		// Значения задаваемую через функции - пример: @D#0.5
		private EntityBoost bleeding;
		private EntityBoost silence;
        private float dmg;
        private string dmgStr;
        private string silenceTimeStr;

		public SilencingDagger():base() {}

		//Начального значения скилла!
		public override void Initialize(string[] commands, Skill skillParent)
		{
			base.Initialize(commands, skillParent);
            dmgStr = commands[0];
            silenceTimeStr = commands[1];
			bleeding = new EntityBoost(1, false, BoostType.Bleeding, 3f, hero, skillParent);
            silence = new EntityBoost(1, false, BoostType.Silenced, 0f, hero, skillParent);
		}

		

		public override bool Activate(Vector3 beg, Vector3 end)
		{
            dmg = CalcStr(dmgStr);
            dmg = ScaleToAP(dmg);
            silence.activeTime =  CalcStr(silenceTimeStr);

			return true;
		}


        public override void OnBulletHit(IEntityControllable target)
        {
            base.OnBulletHit(target);
            if (target.EntityTeam == hero.EntityTeam || target.EntityType != EType.Hero) return;

            target.Controller.HandleEntityBoost(bleeding);
            target.Controller.HandleEntityBoost(silence);
            target.Controller.HandleHit(dmg, hero, skillParent);
        }
	}
}
