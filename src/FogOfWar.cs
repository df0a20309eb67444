/*
 * Holds the per-team visibility flags the fog of war uses and pushes every change to each entity's
 * visual. At first only the local hero's team is visible. ChangeTeam switches which team's view is
 * shown, and Toggle lifts the fog by setting every flag true and both fog colors white, saving the
 * previous flags and colors so the next call can restore them. A non-null cachedFlags means the
 * fog is currently lifted, and several branches depend on that. A "fow" debug console command
 * exposes these operations, and the local-hero event applies the hero's team once the hero is set.
 */
using System;
using System.Linq;
using Assets._Client;
using Assets._Controllable.BasicEntity.Managers;
using Assets._Manager;
using UnityEngine;

public class FogOfWar : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static FogOfWar instance;
    /// <summary>
    /// Indexed by the team's byte value; true means that team's vision counts.
    /// </summary>
    public bool[] TeamFlags;

    private FOWEffect fowEffect;

    private Color backUpColor;
    private float lastUpTime;
    private bool forComponentsUpdate;

    private Color unExplored;
    private Color explored;
    /// <summary>
    /// Flags saved while the fog is lifted; null otherwise.
    /// </summary>
    private bool[] cachedFlags;

    void Awake()
    {
        TeamFlags = new bool[TeamExtensions.TeamCount];
        for (int i = 0; i < TeamFlags.Length; i++)
        {
            TeamFlags[i] = false;
        }
        TeamFlags[(byte)PlayerManager.instance.LocalHeroTeam] = true;

        instance = this;
    }

    public void ChangeTeam(Team? team = null)
    {
        // Restores the fog first; otherwise a later toggle would copy the saved flags back over
        // this change.
        if (cachedFlags != null)
        {
            Toggle(false);
        }
        if (team == null)
        {
            // Without a team, flips index 1 and sets index 2 to the opposite of its new value, so
            // [x, true, true] becomes [x, false, true]. After that the two alternate on each call.
            TeamFlags[1] = !TeamFlags[1];
            TeamFlags[2] = !TeamFlags[1];
        }
        else
        {
            for (int i = 0; i < TeamFlags.Length; i++)
            {
                TeamFlags[i] = false;
            }
            TeamFlags[(byte) team.Value] = true;
        }

        UpdateAllFowComponents(false);
    }

    public void Toggle(bool updateFowComponents = true)
    {       
        // Any hidden team means the fog is active. In that case the colors and flags are saved,
        // both fog colors are painted white, and every team is shown.
        if (TeamFlags.Any(flag => !flag))
        {
            unExplored = fowEffect.unexploredColor;
            explored = fowEffect.exploredColor;

            fowEffect.unexploredColor = fowEffect.exploredColor = new Color(1f, 1f, 1f);
            cachedFlags = TeamFlags;
            TeamFlags = Enumerable.Repeat(true, TeamFlags.Length).ToArray();
        }
        else
        {
            // All flags are true, so the saved colors and flags are put back and the cache is
            // cleared.
            fowEffect.unexploredColor = unExplored;
            fowEffect.exploredColor = explored;
            TeamFlags = cachedFlags;
            cachedFlags = null;
        }
        if (updateFowComponents)
        {
            UpdateAllFowComponents(false);
        }
    }

    private object FoWConsoleCommands(string[] args)
    {
        // With no argument, "on" while the fog is lifted, or "off" while it is active, the fog is
        // toggled. Any other "on" or "off" falls through to the later checks.
        if (args.Length < 2 || (args[1].Equals("on") && cachedFlags != null || args[1].Equals("off") && cachedFlags == null))
        {
            Toggle();
            return "FoW toggled";
        }
        if (args[1].Equals("changeteam", StringComparison.OrdinalIgnoreCase))
        {
            ChangeTeam();
            return "FoW team changed";
        }
        // Cast to Team? so that FirstOrDefault yields null when no team name matches; names are
        // compared case-insensitively.
        Team? team = Enum.GetValues(typeof (Team)).Cast<Team?>()
                                 .FirstOrDefault(t => args[1].Equals(t.ToString(), StringComparison.OrdinalIgnoreCase));
        if (team != null)
        {
            if (args.Length < 3)
            {
                // A bare team name first restores the fog, then shows only that team.
                if (cachedFlags != null)
                {
                    Toggle();
                }
                ChangeTeam(team);
                return "FoW team changed to " + team.Value.ToString();
            }
            // With a third argument, only that team's flag changes and the fog stays as it is.
            if (args[2].Equals("on"))
            {
                TeamFlags[(byte)team] = true;
            }
            else if (args[2].Equals("off"))
            {
                TeamFlags[(byte) team] = false;
            }
            else
            {
                return "To do what with team " + team.ToString() + "? " + args[2] + " ?";
            }
            
            UpdateAllFowComponents(false);
            return "FoW for team " + team.ToString() + " turned " + args[2] + ".";
        }
        return "wrong argument. Available args:\n on\n off\n changeteam\n " +
                string.Concat(Enum.GetValues(typeof(Team)).Cast<Team>().Select(t => t.ToString() + " [on/off]\n").ToArray());
    }

    void Start ()
    {
        lastUpTime = Time.time - 3f;

        // Uses the main camera's FOWEffect, adding one if it has none.
        fowEffect = Camera.main.GetComponent<FOWEffect>();

        if (fowEffect == null)
        {
            fowEffect = Camera.main.gameObject.AddComponent<FOWEffect>();
        }

        RenderRefresher.Create(1f);
        PlayerManager.instance.onLocalHeroSet += instance_onLocalHeroSet;

        

        DebugConsole.RegisterCommand("fow", FoWConsoleCommands);
    }

    void instance_onLocalHeroSet()
    {
        ChangeTeam(PlayerManager.instance.LocalHeroTeam);
    }

    void OnDestroy()
    {
        DebugConsole.UnRegisterCommand("fow");

        // Unsubscribes only while PlayerManager still exists.
        if (PlayerManager.instance)
        {
            PlayerManager.instance.onLocalHeroSet -= instance_onLocalHeroSet;
        }

        instance = null;
    }

    /// <summary>
    /// updaterendering is passed to each visual unchanged; every call in this class passes false.
    /// Entities without a visual are also skipped.
    /// </summary>
    public void UpdateAllFowComponents(bool updaterendering = true)
    {
        forComponentsUpdate = false;

        var allEntities = EntityManager.instance.GetAllEntities();

        foreach (var basicEntity in allEntities)
        {
            // An uninited entity is skipped; the ones after it are still updated.
            if (!basicEntity.Inited)
            {
                continue;
            }
            if (basicEntity.EntityVisual != null)
            {
                basicEntity.EntityVisual.UpdateFowComponent(updaterendering);
            }
        }
    }
}
