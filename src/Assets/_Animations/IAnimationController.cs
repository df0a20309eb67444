/*
 * Declares the animation calls that entities make. Entity passes each state change through
 * SetState, using the entity state as the id and a speed of 1. It forwards temporary states
 * through SetTemporaryState.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Animations
{
    /// <summary>
    /// What entities ask of their animation controller component.
    /// </summary>
    public interface IAnimationController
    {
        void AddTrail(WeaponTrail trail);
        Animator Animator { get; }
        void Awake();
        int CurrentFinalState { get; }
        bool IsTemporaryState { get; }
        void OnUnitVisiblityChange(IEntityControllable entity, bool isVisible);
        void SetInstantState(int state, float speed, float normalizedTime = 0);
        void SetSlot(int slot);
        void SetSpeed(float speed);
        /// <summary>
        /// specialId, stance and animStateBoost have defaults, so a plain state change needs only
        /// the state and the speed.
        /// </summary>
        void SetState(int state, float speed, int specialId = -1, int stance = 0, AnimStateBoosts animStateBoost = AnimStateBoosts.None);
        void SetTemporaryState(int state, float speed, float time);
        float AttackShuffleFloat { get; set; }
    }
}
