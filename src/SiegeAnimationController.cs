using System.Collections;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Animation controller of a siege engine. Fire plays the attack animation as a temporary state
/// and, fireDelay seconds later (the moment of release), has the siege it belongs to use its
/// skill at the target position.
/// </summary>
public class SiegeAnimationController : GeneratedAnimationController
{
    public float fireDelay = 0.5f;

    public void Fire(Skill skill, Vector3 pos)
    {
        if (skill == null)
            return;

        SetTemporaryState((int)EntityState.Attack, 1f, fireDelay);
        StartCoroutine(ReleaseShot(pos));
    }

    private IEnumerator ReleaseShot(Vector3 pos)
    {
        if (fireDelay > 0)
            yield return new WaitForSeconds(fireDelay);

        Siege siege = GetComponentInParent<Siege>();
        if (siege != null && siege.State != EntityState.Destroyed)
            siege.UseSkill(pos);
    }
}
