// Stand-in for the Dialoguer package's static Dialoguer class (runs dialogues read from Data/dialogues.txt).

using System;
using DialoguerCore;
using UnityEngine;

/// <summary>
/// Runs one dialogue at a time over the data in Data/dialogues.txt (format: see DialogueFileReader.cs).
/// StartDialogue raises onStarted, then runs phases until a text phase (onTextPhase, then it waits) or the end
/// (onEnded). Message phases raise onMessageEvent and go on by themselves. ContinueDialogue leaves the waiting
/// text phase. A handler may start, continue or end a dialogue from inside an event: the run that raised the
/// event then stops, and the new call carries on.
/// </summary>
public static class Dialoguer
{
    /// <summary>
    /// Not Unity API: when set, the data file is read from this path instead of
    /// Path.Combine(AppContext.BaseDirectory, "Data", "dialogues.txt").
    /// </summary>
    public static string DataPath;

    // More phases than this without reaching a text phase or an end means the data loops on itself.
    const int MaxPhasesPerRun = 100000;

    static DialoguerEvents eventsInstance = new DialoguerEvents();
    static DialogueDefinition current;
    static int phaseIndex;
    static bool waitingOnText;
    // Changes whenever a dialogue starts or ends, so a run interrupted by a handler knows to stop.
    static int runId;

    static Dialoguer()
    {
        Engine.WorldReset += OnWorldReset;
    }

    public static DialoguerEvents events
    {
        get { return eventsInstance; }
    }

    /// <summary>
    /// Reads the data and sets the globals to their initial values the first time it runs (and again after
    /// Engine.Reset); later calls keep the globals, so they survive another DialogueManager's Awake.
    /// </summary>
    public static void Initialize()
    {
        DialoguerDataManager.EnsureInitialized();
    }

    /// <summary>
    /// Starts dialogue <paramref name="dialogueId"/>. A dialogue already running is replaced without onEnded
    /// (a "PLAYDIALOGUE" message chains dialogues this way). An unknown id is logged and changes nothing.
    /// </summary>
    public static void StartDialogue(int dialogueId)
    {
        DialogueDefinition dialogue = DialoguerDataManager.GetDialogue(dialogueId);
        if (dialogue == null)
        {
            UnityEngine.Debug.LogError("Dialoguer: there is no dialogue " + dialogueId + " in " + DialoguerDataManager.DataFilePath);
            return;
        }

        int run = ++runId;
        current = dialogue;
        phaseIndex = 0;
        waitingOnText = false;
        eventsInstance.RaiseStarted();
        if (run != runId)
        {
            return;
        }
        Run(run);
    }

    /// <summary>Leaves the waiting text phase; on a phase with choices this takes choice 0.</summary>
    public static void ContinueDialogue()
    {
        ContinueDialogue(0);
    }

    /// <summary>
    /// Leaves the waiting text phase: to the chosen choice's target when it has choices, else to the next
    /// phase. Ignored when no text phase is waiting; a choice out of range is logged and ignored.
    /// </summary>
    public static void ContinueDialogue(int choice)
    {
        if (current == null || !waitingOnText)
        {
            return;
        }

        DialoguePhase phase = current.phases[phaseIndex];
        if (phase.choiceTargets != null)
        {
            if (choice < 0 || choice >= phase.choiceTargets.Length)
            {
                UnityEngine.Debug.LogWarning("Dialoguer: choice " + choice + " is out of range (dialogue " + current.id
                    + " has " + phase.choiceTargets.Length + " choices here)");
                return;
            }
            phaseIndex = phase.choiceTargets[choice];
        }
        else
        {
            phaseIndex++;
        }
        waitingOnText = false;
        Run(runId);
    }

    /// <summary>Stops the running dialogue and raises onEnded; does nothing when none is running.</summary>
    public static void EndDialogue()
    {
        if (current == null)
        {
            return;
        }
        Finish();
    }

    public static bool GetGlobalBoolean(int booleanId)
    {
        return DialoguerDataManager.GetBoolean(booleanId);
    }

    public static void SetGlobalBoolean(int booleanId, bool booleanValue)
    {
        DialoguerDataManager.SetBoolean(booleanId, booleanValue);
    }

    public static float GetGlobalFloat(int floatId)
    {
        return DialoguerDataManager.GetFloat(floatId);
    }

    public static void SetGlobalFloat(int floatId, float floatValue)
    {
        DialoguerDataManager.SetFloat(floatId, floatValue);
    }

    /// <summary>Every global variable in one string (format in DialoguerDataManager), for save files.</summary>
    public static string GetGlobalVariablesState()
    {
        return DialoguerDataManager.GetState();
    }

    /// <summary>Restores the globals from a GetGlobalVariablesState string.</summary>
    public static void SetGlobalVariablesState(string globalVariablesXml)
    {
        DialoguerDataManager.SetState(globalVariablesXml);
    }

    /// <summary>Runs phases from phaseIndex until a text phase waits, the dialogue ends, or a handler takes over.</summary>
    static void Run(int run)
    {
        for (int steps = 0; steps < MaxPhasesPerRun; steps++)
        {
            if (run != runId)
            {
                return;
            }
            if (phaseIndex < 0 || phaseIndex >= current.phases.Count)
            {
                Finish();
                return;
            }

            DialoguePhase phase = current.phases[phaseIndex];
            switch (phase.kind)
            {
                case DialoguePhaseKind.Text:
                    waitingOnText = true;
                    string[] choices = phase.choiceTexts != null ? phase.choiceTexts.ToArray() : null;
                    eventsInstance.RaiseTextPhase(new DialoguerTextData(phase.text, choices, phase.metadata, phase.portrait,
                        phase.name, phase.theme, phase.newWindow));
                    return;
                case DialoguePhaseKind.Message:
                    phaseIndex++;
                    eventsInstance.RaiseMessageEvent(phase.message, phase.metadata);
                    break;
                case DialoguePhaseKind.Branch:
                    phaseIndex = DialoguerDataManager.GetBoolean(phase.variableIndex) == phase.boolValue ? phase.target : phaseIndex + 1;
                    break;
                case DialoguePhaseKind.SetVariable:
                    SetVariable(phase);
                    phaseIndex++;
                    break;
                case DialoguePhaseKind.Goto:
                    phaseIndex = phase.target;
                    break;
                default:
                    Finish();
                    return;
            }
        }
        throw new InvalidOperationException("Dialoguer: dialogue " + current.id + " ran " + MaxPhasesPerRun
            + " phases without reaching a text phase or an end (a loop in the data?)");
    }

    static void SetVariable(DialoguePhase phase)
    {
        switch (phase.variableKind)
        {
            case DialoguerVariableKind.Boolean:
                DialoguerDataManager.SetBoolean(phase.variableIndex, phase.boolValue);
                break;
            case DialoguerVariableKind.Float:
                DialoguerDataManager.SetFloat(phase.variableIndex, phase.floatValue);
                break;
            default:
                DialoguerDataManager.SetString(phase.variableIndex, phase.stringValue);
                break;
        }
    }

    static void Finish()
    {
        current = null;
        waitingOnText = false;
        runId++;
        eventsInstance.RaiseEnded();
    }

    static void OnWorldReset()
    {
        eventsInstance = new DialoguerEvents();
        current = null;
        waitingOnText = false;
        phaseIndex = 0;
        runId++;
    }
}
