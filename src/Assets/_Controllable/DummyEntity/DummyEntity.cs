/*
 * Sets up a dummy mover when the scene starts. It takes its stats from the inspector field, or
 * failing that from a sibling DummyInitStats. It then initializes the entity with those values and
 * awakeTeam before initializing its DummyMasterController.
 */
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using UnityEngine;
using Assets._AI.Controller.Dummy;

namespace Assets._Controllable.DummyEntity
{
    class DummyEntity : Mover
    {
        public DummyInitStats dummyInitStats;

        #region Unity functions

        public void Start()
        {
            // A value assigned in the inspector takes priority, and the sibling component is only
            // a fallback.
            if (dummyInitStats == null)
            {
                dummyInitStats = GetComponent<DummyInitStats>();
            }

            if (dummyInitStats == null)
            {
                Debug.LogError("[Dummy] Cannot get init stats. Can't initialize. Exiting.", this);
                return;
            }
            controller = GetComponent<DummyMasterController>();

            Initialize(controller, dummyInitStats.initValues, awakeTeam);

            controller.Initialize();
        }
        #endregion
    }
}
