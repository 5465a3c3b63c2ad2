// Stand-in for the Dialoguer package's dialogue database loader (reads a plain text file instead of Dialoguer's own data).
//
// DATA FORMAT (Data/dialogues.txt, UTF-8, one statement a line)
//
//   Blank lines are skipped. A line whose first non-space character is '#' is a comment.
//   Leading spaces are ignored, so phases may be indented. Numbers use '.' for decimals.
//
//   Global variables (anywhere in the file, each index declared once):
//     bool   <index> <true|false>        initial value of a global boolean
//     float  <index> <number>            initial value of a global float
//     string <index> <text>              initial value of a global string (rest of the line, may be empty)
//   Each kind of global is an array as long as its highest declared index + 1;
//   indexes left out in between start as false / 0 / "".
//
//   Dialogues:
//     dialogue <id>                      starts dialogue <id>; its phases follow, up to the next
//                                        "dialogue" line or the end of the file
//
//   Phases (run in order; each goes on to the next one unless it says otherwise):
//     text <name>|<portrait>|<theme>|<newWindow>|<metadata>|<text>
//                                        a line of dialogue. Exactly six fields split on '|'; the last
//                                        one takes the rest of the line. Each field is trimmed.
//                                        newWindow is true, false or empty (= false). Waits for
//                                        Dialoguer.ContinueDialogue.
//     choice <target>|<text>             (only right after a text phase or its other choices) adds a
//                                        choice to that text phase; choosing it goes to <target>.
//                                        A text phase with choices waits for ContinueDialogue(index).
//     message <message>|<metadata>       fires onMessageEvent(message, metadata), then goes on by
//                                        itself. "|<metadata>" may be left out (metadata "").
//     if <boolIndex> <true|false> <target>
//                                        goes to <target> when the global boolean has that value,
//                                        else to the next phase.
//     set bool <index> <true|false>      sets a global (the index must be declared, or lie below a
//     set float <index> <number>         declared index of that kind)
//     set string <index> <text>
//     goto <target>                      goes to <target>
//     end                                ends the dialogue (fires onEnded); running past the last
//                                        phase does the same.
//
//   Labels: "<label>:" at the start of a phase line (or alone on its own line) names the phase
//   that follows, e.g. "after: message FADEOUTBLACKBG|". A <target> is a label of the same
//   dialogue, or the word "end" (ends the dialogue).
//
//   Example:
//     bool 3 false
//     float 0 0
//     dialogue 0
//         text |||false||
//         if 3 true after
//         text |||false||
//         choice after|
//         choice end|
//     after:
//         message FADEOUTBLACKBG|
//         set bool 3 true
//         end
//
// Any mistake in the file throws an InvalidDataException naming the file and line.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DialoguerCore
{
    internal enum DialoguePhaseKind
    {
        Text,
        Message,
        Branch,
        SetVariable,
        Goto,
        End
    }

    internal enum DialoguerVariableKind
    {
        Boolean,
        Float,
        String
    }

    /// <summary>One phase of a dialogue, as read from the data file. Targets are phase indexes (-1 = end).</summary>
    internal sealed class DialoguePhase
    {
        public DialoguePhaseKind kind;
        public int line;

        // Text phase.
        public string name = string.Empty;
        public string portrait = string.Empty;
        public string theme = string.Empty;
        public bool newWindow;
        public string metadata = string.Empty;
        public string text = string.Empty;
        public List<string> choiceTexts;
        public List<string> choiceTargetLabels;
        public int[] choiceTargets;

        // Message phase: message, plus metadata above.
        public string message = string.Empty;

        // Branch / set.
        public DialoguerVariableKind variableKind;
        public int variableIndex;
        public bool boolValue;
        public float floatValue;
        public string stringValue = string.Empty;

        // Branch / goto.
        public string targetLabel;
        public int target;
    }

    internal sealed class DialogueDefinition
    {
        public int id;
        public readonly List<DialoguePhase> phases = new List<DialoguePhase>();
        public readonly Dictionary<string, int> labels = new Dictionary<string, int>();
    }

    /// <summary>Everything the data file holds: the initial globals and the dialogues by id.</summary>
    internal sealed class DialoguerDatabase
    {
        public bool[] initialBooleans = new bool[0];
        public float[] initialFloats = new float[0];
        public string[] initialStrings = new string[0];
        public readonly Dictionary<int, DialogueDefinition> dialogues = new Dictionary<int, DialogueDefinition>();
    }

    internal static class DialogueFileReader
    {
        public const string EndTarget = "end";

        public static DialoguerDatabase Read(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Dialoguer: dialogue data file not found: " + path, path);
            }
            return Parse(File.ReadAllLines(path), path);
        }

        public static DialoguerDatabase Parse(string[] lines, string source)
        {
            var booleans = new Dictionary<int, bool>();
            var floats = new Dictionary<int, float>();
            var strings = new Dictionary<int, string>();
            var database = new DialoguerDatabase();
            DialogueDefinition dialogue = null;
            var pendingLabels = new List<string>();
            var pendingLabelLines = new List<int>();

            for (int i = 0; i < lines.Length; i++)
            {
                int lineNumber = i + 1;
                string line = lines[i].TrimEnd('\r', '\n').TrimStart();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }

                string keyword = FirstWord(line, out string rest);

                // Labels name the next phase of the current dialogue.
                if (keyword.EndsWith(":", StringComparison.Ordinal))
                {
                    string label = keyword.Substring(0, keyword.Length - 1);
                    if (dialogue == null)
                    {
                        throw Error(source, lineNumber, "label '" + label + "' outside a dialogue");
                    }
                    if (label.Length == 0 || label == EndTarget || label.Contains("|"))
                    {
                        throw Error(source, lineNumber, "bad label '" + label + "'");
                    }
                    if (dialogue.labels.ContainsKey(label) || pendingLabels.Contains(label))
                    {
                        throw Error(source, lineNumber, "label '" + label + "' used twice in dialogue " + dialogue.id);
                    }
                    pendingLabels.Add(label);
                    pendingLabelLines.Add(lineNumber);
                    if (rest.Length == 0)
                    {
                        continue;
                    }
                    line = rest;
                    keyword = FirstWord(line, out rest);
                }

                switch (keyword)
                {
                    case "bool":
                    case "float":
                    case "string":
                        if (pendingLabels.Count > 0)
                        {
                            throw Error(source, lineNumber, "a label must name a phase, not a global");
                        }
                        ReadGlobal(keyword, rest, booleans, floats, strings, source, lineNumber);
                        continue;
                    case "dialogue":
                        if (pendingLabels.Count > 0)
                        {
                            throw Error(source, pendingLabelLines[0], "label '" + pendingLabels[0] + "' names no phase");
                        }
                        FinishDialogue(dialogue, source);
                        int id = ParseInt(rest, source, lineNumber);
                        if (database.dialogues.ContainsKey(id))
                        {
                            throw Error(source, lineNumber, "dialogue " + id + " defined twice");
                        }
                        dialogue = new DialogueDefinition { id = id };
                        database.dialogues.Add(id, dialogue);
                        continue;
                    case "choice":
                        if (pendingLabels.Count > 0)
                        {
                            throw Error(source, lineNumber, "a label must name a phase, not a choice");
                        }
                        AddChoice(dialogue, rest, source, lineNumber);
                        continue;
                }

                if (dialogue == null)
                {
                    throw Error(source, lineNumber, "'" + keyword + "' outside a dialogue (missing 'dialogue <id>' line?)");
                }

                DialoguePhase phase = ReadPhase(keyword, rest, source, lineNumber);
                foreach (string label in pendingLabels)
                {
                    dialogue.labels.Add(label, dialogue.phases.Count);
                }
                pendingLabels.Clear();
                pendingLabelLines.Clear();
                dialogue.phases.Add(phase);
            }

            if (pendingLabels.Count > 0)
            {
                throw Error(source, pendingLabelLines[0], "label '" + pendingLabels[0] + "' names no phase");
            }
            FinishDialogue(dialogue, source);

            database.initialBooleans = ToArray(booleans, false);
            database.initialFloats = ToArray(floats, 0f);
            database.initialStrings = ToArray(strings, string.Empty);

            // Set and branch phases must name existing globals.
            foreach (DialogueDefinition definition in database.dialogues.Values)
            {
                foreach (DialoguePhase phase in definition.phases)
                {
                    if (phase.kind != DialoguePhaseKind.SetVariable && phase.kind != DialoguePhaseKind.Branch)
                    {
                        continue;
                    }
                    int count = phase.variableKind == DialoguerVariableKind.Boolean ? database.initialBooleans.Length
                        : phase.variableKind == DialoguerVariableKind.Float ? database.initialFloats.Length
                        : database.initialStrings.Length;
                    if (phase.variableIndex >= count)
                    {
                        throw Error(source, phase.line, "global " + phase.variableKind.ToString().ToLowerInvariant() + " "
                            + phase.variableIndex + " is not declared");
                    }
                }
            }

            return database;
        }

        static void ReadGlobal(string keyword, string rest, Dictionary<int, bool> booleans, Dictionary<int, float> floats,
            Dictionary<int, string> strings, string source, int lineNumber)
        {
            string indexWord = FirstWord(rest, out string value);
            int index = ParseIndex(indexWord, source, lineNumber);
            if (booleans.ContainsKey(index) && keyword == "bool" || floats.ContainsKey(index) && keyword == "float"
                || strings.ContainsKey(index) && keyword == "string")
            {
                throw Error(source, lineNumber, "global " + keyword + " " + index + " declared twice");
            }
            switch (keyword)
            {
                case "bool":
                    booleans.Add(index, ParseBool(value, source, lineNumber));
                    break;
                case "float":
                    floats.Add(index, ParseFloat(value, source, lineNumber));
                    break;
                default:
                    strings.Add(index, value);
                    break;
            }
        }

        static DialoguePhase ReadPhase(string keyword, string rest, string source, int lineNumber)
        {
            var phase = new DialoguePhase { line = lineNumber };
            switch (keyword)
            {
                case "text":
                {
                    string[] fields = rest.Split(new[] { '|' }, 6);
                    if (fields.Length != 6)
                    {
                        throw Error(source, lineNumber, "a text phase needs six fields: name|portrait|theme|newWindow|metadata|text");
                    }
                    phase.kind = DialoguePhaseKind.Text;
                    phase.name = fields[0].Trim();
                    phase.portrait = fields[1].Trim();
                    phase.theme = fields[2].Trim();
                    string window = fields[3].Trim();
                    phase.newWindow = window.Length != 0 && ParseBool(window, source, lineNumber);
                    phase.metadata = fields[4].Trim();
                    phase.text = fields[5].Trim();
                    return phase;
                }
                case "message":
                {
                    string[] fields = rest.Split(new[] { '|' }, 2);
                    phase.kind = DialoguePhaseKind.Message;
                    phase.message = fields[0].Trim();
                    phase.metadata = fields.Length > 1 ? fields[1].Trim() : string.Empty;
                    if (phase.message.Length == 0)
                    {
                        throw Error(source, lineNumber, "a message phase needs a message");
                    }
                    return phase;
                }
                case "if":
                {
                    string[] words = Words(rest);
                    if (words.Length != 3)
                    {
                        throw Error(source, lineNumber, "expected: if <boolIndex> <true|false> <target>");
                    }
                    phase.kind = DialoguePhaseKind.Branch;
                    phase.variableKind = DialoguerVariableKind.Boolean;
                    phase.variableIndex = ParseIndex(words[0], source, lineNumber);
                    phase.boolValue = ParseBool(words[1], source, lineNumber);
                    phase.targetLabel = words[2];
                    return phase;
                }
                case "set":
                {
                    string kindWord = FirstWord(rest, out string afterKind);
                    string indexWord = FirstWord(afterKind, out string value);
                    phase.kind = DialoguePhaseKind.SetVariable;
                    phase.variableIndex = ParseIndex(indexWord, source, lineNumber);
                    switch (kindWord)
                    {
                        case "bool":
                            phase.variableKind = DialoguerVariableKind.Boolean;
                            phase.boolValue = ParseBool(value, source, lineNumber);
                            break;
                        case "float":
                            phase.variableKind = DialoguerVariableKind.Float;
                            phase.floatValue = ParseFloat(value, source, lineNumber);
                            break;
                        case "string":
                            phase.variableKind = DialoguerVariableKind.String;
                            phase.stringValue = value;
                            break;
                        default:
                            throw Error(source, lineNumber, "expected: set <bool|float|string> <index> <value>");
                    }
                    return phase;
                }
                case "goto":
                {
                    string[] words = Words(rest);
                    if (words.Length != 1)
                    {
                        throw Error(source, lineNumber, "expected: goto <target>");
                    }
                    phase.kind = DialoguePhaseKind.Goto;
                    phase.targetLabel = words[0];
                    return phase;
                }
                case "end":
                    if (rest.Length != 0)
                    {
                        throw Error(source, lineNumber, "'end' takes nothing after it");
                    }
                    phase.kind = DialoguePhaseKind.End;
                    return phase;
                default:
                    throw Error(source, lineNumber, "unknown statement '" + keyword + "'");
            }
        }

        static void AddChoice(DialogueDefinition dialogue, string rest, string source, int lineNumber)
        {
            DialoguePhase last = dialogue != null && dialogue.phases.Count > 0 ? dialogue.phases[dialogue.phases.Count - 1] : null;
            if (last == null || last.kind != DialoguePhaseKind.Text)
            {
                throw Error(source, lineNumber, "a choice must follow a text phase");
            }
            string[] fields = rest.Split(new[] { '|' }, 2);
            string target = fields[0].Trim();
            if (target.Length == 0 || fields.Length != 2)
            {
                throw Error(source, lineNumber, "expected: choice <target>|<text>");
            }
            if (last.choiceTexts == null)
            {
                last.choiceTexts = new List<string>();
                last.choiceTargetLabels = new List<string>();
            }
            last.choiceTexts.Add(fields[1].Trim());
            last.choiceTargetLabels.Add(target);
        }

        /// <summary>Turns the labels of a finished dialogue into phase indexes.</summary>
        static void FinishDialogue(DialogueDefinition dialogue, string source)
        {
            if (dialogue == null)
            {
                return;
            }
            foreach (DialoguePhase phase in dialogue.phases)
            {
                if (phase.targetLabel != null)
                {
                    phase.target = ResolveTarget(dialogue, phase.targetLabel, source, phase.line);
                }
                if (phase.choiceTargetLabels != null)
                {
                    phase.choiceTargets = new int[phase.choiceTargetLabels.Count];
                    for (int i = 0; i < phase.choiceTargets.Length; i++)
                    {
                        phase.choiceTargets[i] = ResolveTarget(dialogue, phase.choiceTargetLabels[i], source, phase.line);
                    }
                }
            }
        }

        static int ResolveTarget(DialogueDefinition dialogue, string label, string source, int lineNumber)
        {
            if (label == EndTarget)
            {
                return -1;
            }
            if (!dialogue.labels.TryGetValue(label, out int index))
            {
                throw Error(source, lineNumber, "dialogue " + dialogue.id + " has no label '" + label + "'");
            }
            return index;
        }

        static T[] ToArray<T>(Dictionary<int, T> values, T fill)
        {
            int length = 0;
            foreach (int index in values.Keys)
            {
                length = Math.Max(length, index + 1);
            }
            var array = new T[length];
            for (int i = 0; i < length; i++)
            {
                array[i] = values.TryGetValue(i, out T value) ? value : fill;
            }
            return array;
        }

        static string FirstWord(string text, out string rest)
        {
            text = text.TrimStart();
            int end = 0;
            while (end < text.Length && !char.IsWhiteSpace(text[end]))
            {
                end++;
            }
            rest = text.Substring(end).Trim();
            return text.Substring(0, end);
        }

        static string[] Words(string text)
        {
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        static int ParseInt(string text, string source, int lineNumber)
        {
            if (!int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
            {
                throw Error(source, lineNumber, "'" + text + "' is not a whole number");
            }
            return value;
        }

        static int ParseIndex(string text, string source, int lineNumber)
        {
            int index = ParseInt(text, source, lineNumber);
            if (index < 0)
            {
                throw Error(source, lineNumber, "an index cannot be negative");
            }
            return index;
        }

        static float ParseFloat(string text, string source, int lineNumber)
        {
            if (!float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                throw Error(source, lineNumber, "'" + text + "' is not a number");
            }
            return value;
        }

        static bool ParseBool(string text, string source, int lineNumber)
        {
            switch (text.Trim())
            {
                case "true":
                    return true;
                case "false":
                    return false;
                default:
                    throw Error(source, lineNumber, "'" + text + "' is not true or false");
            }
        }

        static InvalidDataException Error(string source, int lineNumber, string message)
        {
            return new InvalidDataException("Dialoguer data " + source + ":" + lineNumber + ": " + message);
        }
    }
}
