/*
 * Defines an activator entity that can carry up to four optional skills: on select-and-see, on
 * hit, on see and on line collide. Each skill is created by name at level 1 during Initialize.
 * Only heroes can target it. Hits without a skill go through the base damage path, while skill
 * hits deal 0. FindSkillId and GetSkill map these skills to and from their PlayerSkillId values.
 * In the editor, the activation line is drawn as a row of spheres.
 */
using System;
using Assets._Controllable._StatPreferences;
using UnityEngine;
using Assets._Controllable.BasicEntity;

/// <summary>
/// Implementation of IEntityActivatorControllable.
/// </summary>
public class EntityActivator : Attacker, IEntityActivatorControllable
{
    public string baseName;

    /// <summary>
    /// Skill name, which will be colided when entity is see and selected.
    /// </summary>
    public string skillNameOnSelectAndSee;
    /// <summary>
    /// Skill name, which will be activated when entity receives damage.
    /// </summary>
    public string skillNameOnHit;
    /// <summary>
    /// Skill name, which will be activated when entity is see.
    /// </summary>
    public string skillNameOnSee;
    /// <summary>
    /// Skill name, which will be activated when any unit colides this activator.
    /// </summary>
    public string skillNameOnLineColide;

    #region Line Collider
    /// <summary>
    /// The endpoints are offsets on the XZ plane from the transform position (x maps to x and y
    /// maps to z), as OnDrawGizmosSelected shows. The width is used as the sphere diameter there.
    /// </summary>
    public Vector2 lineActivationBegin;
    public Vector2 lineActivationEnd;
    public float lineActivationWidth;
    #endregion

    private Skill skillOnSelectAndSee;
    private Skill skillOnHit;
    private Skill skillOnSee;
    private Skill skillOnLineColide;
    public override void Awake()
    {
        base.Awake();
        EntityType = Assets._Controllable.BasicEntity.EType.Activator;
    }

    public override void Initialize(Assets._Controller.IEntityController controller, EntityInitValues initValues, Assets._Client.Team team, int entityId)
    {
        base.Initialize(controller, initValues, team, entityId);
        // A null or empty name leaves that skill null, so its property and GetSkill both return
        // null for it.
        if (!String.IsNullOrEmpty(skillNameOnSelectAndSee))
        {
            skillOnSelectAndSee = SkillManager.CreateSkill(skillNameOnSelectAndSee, this);
            skillOnSelectAndSee.Level = 1;
        }

        if (!String.IsNullOrEmpty(skillNameOnHit))
        {
            skillOnHit = SkillManager.CreateSkill(skillNameOnHit, this);
            skillOnHit.Level = 1;
        }

        if (!String.IsNullOrEmpty(skillNameOnSee))
        {
            skillOnSee = SkillManager.CreateSkill(skillNameOnSee, this);
            skillOnSee.Level = 1;
        }

        if (!String.IsNullOrEmpty(skillNameOnLineColide))
        {
            skillOnLineColide = SkillManager.CreateSkill(skillNameOnLineColide, this);
            skillOnLineColide.Level = 1;
        }
    }

    public override bool IsTargetableBy(Assets._Controllable.BasicEntity.IEntityControllable attacker)
    {
        // Non-hero attackers are rejected before the base targeting rules are checked.
        return attacker.EntityType == Assets._Controllable.BasicEntity.EType.Hero && base.IsTargetableBy(attacker);
    }

    public override float ReceiveHit(float dmg, Assets._Controllable.BasicEntity.IAttackerControllable attacker, Skill skill)
    {
        // Only hits with no skill reach the base damage handling; any skill-based hit returns 0
        // damage.
        if (skill == null)
            return base.ReceiveHit(dmg, attacker, null);
        
        return 0.0f;
    }


    public Skill SkillOnSelectAndSee
    {
        get { return skillOnSelectAndSee; }
    }
    public Skill SkillOnHit
    {
        get { return skillOnHit; }
    }
    public Skill SkillOnSee
    {
        get { return skillOnSee; }
    }
    public Skill SkillOnLineColide
    {
        get { return skillOnLineColide; }
    }




    /// <summary>
    /// Gets the id of the given skill
    /// </summary>
    /// <returns>id of skill or -1 if not found</returns>
    public override int FindSkillId(Skill skill)
    {
        // The checks run in field order, so the first matching field decides the id. Unset skills
        // are null, so a null argument matches the first unset skill.
        if (skill == skillOnSelectAndSee)
            return (int)PlayerSkillId.SkillOnSelectAndSee;
        if (skill == skillOnHit)
            return (int)PlayerSkillId.SkillOnHit;
        if (skill == skillOnSee)
            return (int)PlayerSkillId.SkillOnSee;
        if (skill == skillOnLineColide)
            return (int)PlayerSkillId.SkillOnLineColide;
        return -1;
    }

    /// <summary>
    /// Gets the skill with the given id
    /// </summary>
    /// <param name="id">Id of skill</param>
    /// <returns>Skill or null if id wasn't found</returns>
    public override Skill GetSkill(int id)
    {
        switch (id)
        {
            case (int)PlayerSkillId.SkillOnSelectAndSee:
                return skillOnSelectAndSee;
            case (int)PlayerSkillId.SkillOnHit:
                return skillOnHit;
            case (int)PlayerSkillId.SkillOnSee:
                return skillOnSee;
            case (int)PlayerSkillId.SkillOnLineColide:
                return skillOnLineColide;
            default:
                Debug.LogWarning("Not found skill " + id);
                return null;
        }
    }





    protected override void OnDrawGizmosSelected()
    {
        // A zero width would divide by zero when computing segCount, so nothing is drawn.
        if (lineActivationWidth == 0)
            return;
        Gizmos.color = new Color(1f, 1f, 0, 0.5f);
        Vector2 dif = lineActivationEnd - lineActivationBegin;
        // Example: a line of length 5 with width 2 gives 2.5 segments, rounded up to 3. That draws
        // three spheres of radius 1 at distances 0, 1.67 and 3.33 from the start, and the end
        // point itself gets no sphere.
        float segCount = dif.magnitude / (lineActivationWidth);
        float metricValue = Mathf.Ceil(segCount);
        Vector2 normDir = dif / metricValue;
        Vector3 normDir3d = new Vector3(normDir.x, 0, normDir.y);
        // The start point is placed on the XZ plane and offset by the transform position; rotation
        // and scale are not applied.
        Vector3 lbp3d = new Vector3(lineActivationBegin.x, 0, lineActivationBegin.y) + transform.position;
        for (int i = 0; i < metricValue; i++)
        {
            Gizmos.DrawSphere(lbp3d, lineActivationWidth * 0.5f);
            lbp3d += normDir3d;
        }
    }
}
