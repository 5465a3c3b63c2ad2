// Stand-in for the Dialoguer package's DialoguerCore.DialoguerDataManager (dialogue data and global variables).

using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace DialoguerCore
{
    /// <summary>
    /// Holds the dialogue database read from Data/dialogues.txt (see DialogueFileReader for the format) and the
    /// current values of the global variables.
    /// </summary>
    public static class DialoguerDataManager
    {
        static DialoguerDatabase database;
        static bool[] booleans = new bool[0];
        static float[] floats = new float[0];
        static string[] strings = new string[0];

        // False at start and after Engine.WorldReset: the next use of Dialoguer reads the data again and starts
        // the globals from their initial values.
        static bool initializedInWorld;

        static DialoguerDataManager()
        {
            Engine.WorldReset += OnWorldReset;
        }

        /// <summary>Reads the dialogue data file again and resets every global variable to its initial value.</summary>
        public static void Initialize()
        {
            string path = DataFilePath;
            database = DialogueFileReader.Read(path);
            ResetGlobals();
            initializedInWorld = true;
        }

        /// <summary>Where the data file is read from: Dialoguer.DataPath when set, else Data/dialogues.txt next to the program.</summary>
        internal static string DataFilePath
        {
            get
            {
                if (!string.IsNullOrEmpty(Dialoguer.DataPath))
                {
                    return Dialoguer.DataPath;
                }
                return Path.Combine(AppContext.BaseDirectory, "Data", "dialogues.txt");
            }
        }

        /// <summary>Initializes once per world; later calls keep the globals.</summary>
        internal static void EnsureInitialized()
        {
            if (!initializedInWorld)
            {
                Initialize();
            }
        }

        internal static DialogueDefinition GetDialogue(int id)
        {
            EnsureInitialized();
            database.dialogues.TryGetValue(id, out DialogueDefinition dialogue);
            return dialogue;
        }

        static void ResetGlobals()
        {
            booleans = (bool[])database.initialBooleans.Clone();
            floats = (float[])database.initialFloats.Clone();
            strings = (string[])database.initialStrings.Clone();
        }

        static void OnWorldReset()
        {
            initializedInWorld = false;
        }

        #region Globals

        internal static bool GetBoolean(int index)
        {
            EnsureInitialized();
            if (!InRange(index, booleans.Length, "boolean"))
            {
                return false;
            }
            return booleans[index];
        }

        internal static void SetBoolean(int index, bool value)
        {
            EnsureInitialized();
            if (InRange(index, booleans.Length, "boolean"))
            {
                booleans[index] = value;
            }
        }

        internal static float GetFloat(int index)
        {
            EnsureInitialized();
            if (!InRange(index, floats.Length, "float"))
            {
                return 0f;
            }
            return floats[index];
        }

        internal static void SetFloat(int index, float value)
        {
            EnsureInitialized();
            if (InRange(index, floats.Length, "float"))
            {
                floats[index] = value;
            }
        }

        internal static void SetString(int index, string value)
        {
            EnsureInitialized();
            if (InRange(index, strings.Length, "string"))
            {
                strings[index] = value ?? string.Empty;
            }
        }

        static bool InRange(int index, int length, string kind)
        {
            if (index >= 0 && index < length)
            {
                return true;
            }
            UnityEngine.Debug.LogWarning("Dialoguer: global " + kind + " " + index + " is not declared in " + DataFilePath);
            return false;
        }

        #endregion

        #region State string

        // One line: "B<0 or 1 per boolean>|F<floats, comma separated, invariant culture>|S<each string as base64 of its
        // UTF-8 bytes followed by a comma>", e.g. "B0110|F0,0,2.5|SaGk=,,". Lengths follow the data at save time.

        internal static string GetState()
        {
            EnsureInitialized();
            var builder = new StringBuilder();
            builder.Append('B');
            foreach (bool value in booleans)
            {
                builder.Append(value ? '1' : '0');
            }
            builder.Append("|F");
            for (int i = 0; i < floats.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                builder.Append(floats[i].ToString("R", CultureInfo.InvariantCulture));
            }
            builder.Append("|S");
            foreach (string value in strings)
            {
                builder.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? string.Empty)));
                builder.Append(',');
            }
            return builder.ToString();
        }

        /// <summary>
        /// Globals start from their initial values, then take the saved ones (a save made with fewer globals
        /// leaves the newer ones at their initial values; saved values beyond the data's globals are dropped).
        /// A null or empty state gives the initial values. A malformed state is logged and changes nothing.
        /// </summary>
        internal static void SetState(string state)
        {
            EnsureInitialized();
            if (string.IsNullOrEmpty(state))
            {
                ResetGlobals();
                return;
            }

            bool[] newBooleans = (bool[])database.initialBooleans.Clone();
            float[] newFloats = (float[])database.initialFloats.Clone();
            string[] newStrings = (string[])database.initialStrings.Clone();
            try
            {
                string[] parts = state.Split('|');
                if (parts.Length != 3 || !parts[0].StartsWith("B", StringComparison.Ordinal)
                    || !parts[1].StartsWith("F", StringComparison.Ordinal) || !parts[2].StartsWith("S", StringComparison.Ordinal))
                {
                    throw new FormatException("expected B...|F...|S...");
                }

                string bits = parts[0].Substring(1);
                for (int i = 0; i < bits.Length && i < newBooleans.Length; i++)
                {
                    if (bits[i] != '0' && bits[i] != '1')
                    {
                        throw new FormatException("bad boolean '" + bits[i] + "'");
                    }
                    newBooleans[i] = bits[i] == '1';
                }

                string floatText = parts[1].Substring(1);
                if (floatText.Length > 0)
                {
                    string[] values = floatText.Split(',');
                    for (int i = 0; i < values.Length && i < newFloats.Length; i++)
                    {
                        newFloats[i] = float.Parse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                }

                // Each string ends with a comma, so "S" holds none and "S," holds one empty string.
                string[] stringValues = parts[2].Substring(1).Split(',');
                for (int i = 0; i < stringValues.Length - 1 && i < newStrings.Length; i++)
                {
                    newStrings[i] = Encoding.UTF8.GetString(Convert.FromBase64String(stringValues[i]));
                }
            }
            catch (FormatException exception)
            {
                UnityEngine.Debug.LogError("Dialoguer: cannot read the global variables state: " + exception.Message);
                return;
            }

            booleans = newBooleans;
            floats = newFloats;
            strings = newStrings;
        }

        #endregion
    }
}
