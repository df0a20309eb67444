using UnityEngine;
using Assets._Controllable.BasicEntity;

/// <summary>
/// Summoned mover whose type is set to Worker and which ignores calls for help.
/// </summary>
public class Worker : Mover
{
    /// <summary>
    /// The work station this worker will go to when the building is constructed
    /// </summary>
    public WorkStation workStation;

    /// <summary>
    /// Station the worker is targeting to mine
    /// </summary>
    public WorkPlace targetedWorkPlace;

    public override void Awake()
    {
        base.Awake();

        EntityType = EType.Worker;
    }

    protected override void CallForHelp() { } // Workers ignore calls for help
}
