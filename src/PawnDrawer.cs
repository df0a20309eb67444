using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Keeps one minimap pawn per entity: where it stands on the minimap plane and its colour
/// (Color.clear while hidden). Pawns are never removed, so ids stay valid.
/// </summary>
public class PawnDrawer : MonoBehaviour
{
    public class Pawn
    {
        public Entity entity;
        public Vector3 position;
        public Color color = Color.clear;
        public float progress;
    }

    private readonly List<Pawn> pawns = new List<Pawn>();

    /// <summary>
    /// Returns the new pawn's id, hidden until its settings are set.
    /// </summary>
    public int CreatePawn(Entity entity)
    {
        pawns.Add(new Pawn { entity = entity, position = entity != null ? entity.Position : Vector3.zero });
        return pawns.Count - 1;
    }

    /// <summary>
    /// The pawn sits at the entity's position, raised to the minimap plane plus pawnOffset.
    /// </summary>
    public void SetPawnSettings(int pawnId, Entity entity, Vector3 position, Color color)
    {
        if (pawnId < 0 || pawnId >= pawns.Count)
            return;
        Pawn pawn = pawns[pawnId];
        pawn.entity = entity;
        MinimapScreener screener = MinimapScreener.instance;
        if (screener != null && screener.fullViewMapPlane != null)
            position.y = screener.fullViewMapPlane.position.y + screener.pawnOffset;
        pawn.position = position;
        pawn.color = color;
    }

    /// <summary>
    /// As above, plus a progress value (0..1) the pawn shows, e.g. a conquest point's capture.
    /// </summary>
    public void SetPawnSettings(int pawnId, Entity entity, Vector3 position, Color color, float progress)
    {
        SetPawnSettings(pawnId, entity, position, color);
        if (pawnId >= 0 && pawnId < pawns.Count)
            pawns[pawnId].progress = progress;
    }
}
