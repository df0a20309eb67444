using System;
using System.Collections.Generic;
using Assets._Controller;
using Assets._Manager;
using UnityEngine;

/// <summary>
/// The developers' command console: commands are registered by name (case-insensitive) and run
/// from a typed line, the first word naming the command and the whole split line passed as args.
/// The back quote key opens and closes it; Return runs the line typed into its command line.
/// </summary>
public class DebugConsole : Singleton<DebugConsole>
{
    public dfControl panel;
    public dfTextbox commandLine;
    public dfLabel output;

    public delegate object DebugCommand(params string[] args);

    public delegate object DebugRemoteCommand(string[] args, HeroMasterController controller);

    private static readonly Dictionary<string, DebugCommand> commands = new Dictionary<string, DebugCommand>(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<string, string> commandHelp = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public static bool IsOpen { get; set; }

    /// <summary>
    /// A later registration under the same name replaces the earlier one.
    /// </summary>
    public static void RegisterCommand(string commandString, DebugCommand commandCallback, params string[] help)
    {
        commands[commandString] = commandCallback;
        commandHelp[commandString] = help == null ? string.Empty : string.Join(" ", help);
    }

    /// <summary>
    /// The command runs with the master controller of the local hero when this client has one,
    /// otherwise with null (the command then forwards itself through DebugManager.RemoteCommand).
    /// </summary>
    public static void RegisterRemoteCommand(string commandString, DebugRemoteCommand commandCallback)
    {
        RegisterCommand(commandString, args => commandCallback(args, LocalMasterController()));
    }

    public static void UnRegisterCommand(string commandString)
    {
        commands.Remove(commandString);
        commandHelp.Remove(commandString);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            IsOpen = !IsOpen;
        }
        if (panel.IsVisible != IsOpen)
        {
            panel.IsVisible = IsOpen;
        }
        if (IsOpen && Input.GetKeyDown(KeyCode.Return) && commandLine.Text.Length > 0)
        {
            output.Text = Run(commandLine.Text);
            commandLine.Text = string.Empty;
        }
    }

    /// <summary>
    /// Runs a typed line and returns the command's answer, which is also logged.
    /// </summary>
    public static string Run(string line)
    {
        string[] args = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        DebugCommand command;
        string answer;
        if (args.Length == 0 || !commands.TryGetValue(args[0], out command))
        {
            answer = "Unknown command: " + line;
        }
        else
        {
            answer = Convert.ToString(command(args));
        }
        Debug.Log("> " + line + ": " + answer);
        return answer;
    }

    private static HeroMasterController LocalMasterController()
    {
        if (PlayerManager.instance == null || PlayerManager.instance.LocalHero == null)
        {
            return null;
        }
        return PlayerManager.instance.LocalHero.Controller as HeroMasterController;
    }
}
