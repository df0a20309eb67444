/*
 * Abstract MonoBehaviour base implementing IAnimationController in which every member is abstract,
 * so each concrete controller supplies its own state, speed, visibility, slot and trail handling.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Animations
{
    public abstract class AbstractAnimationController : MonoBehaviour, IAnimationController
    {
        public abstract void AddTrail(WeaponTrail trail);
        public abstract Animator Animator { get; }
        public abstract void Awake();
        public abstract int CurrentFinalState { get; }
        public abstract bool IsTemporaryState { get; }
        public abstract void OnUnitVisiblityChange(IEntityControllable entity, bool isVisible);
        public abstract void SetInstantState(int state, float speed, float normalizedTime = 0);
        public abstract void SetSlot(int slot);
        public abstract void SetSpeed(float speed);
        /// <summary>
        /// Defaults are specialId -1, stance 0 and no boost; C# takes defaults from the type a call
        /// goes through, so CustomAnimControllerBase repeats the same values to keep calls
        /// consistent.
        /// </summary>
        public abstract void SetState(int state, float speed, int specialId = -1, int stance = 0, AnimStateBoosts animStateBoost = AnimStateBoosts.None);
        public abstract void SetTemporaryState(int state, float speed, float time);
        public abstract float AttackShuffleFloat { get; set; }
    }
}
