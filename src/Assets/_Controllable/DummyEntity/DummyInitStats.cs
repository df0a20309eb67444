/*
 * A component that holds the starting values DummyEntity reads when its own field is unset.
 */
using UnityEngine;
using Assets._Controllable.BasicEntity;

namespace Assets._Controllable.DummyEntity
{
    class DummyInitStats : MonoBehaviour
    {
        public MoveAttackerInitValues initValues = new MoveAttackerInitValues();
    }
}
