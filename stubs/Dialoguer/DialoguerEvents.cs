// Stand-in for the Dialoguer package's DialoguerEvents (the events a running dialogue raises).

using System;

/// <summary>The events of Dialoguer.events. Handlers run synchronously inside the Dialoguer call that caused them.</summary>
public class DialoguerEvents
{
    /// <summary>Raised by StartDialogue, before the first phase runs.</summary>
    public event Action onStarted;

    /// <summary>Raised when a dialogue ends: an end phase, running past the last phase, a choice leading to "end", or EndDialogue.</summary>
    public event Action onEnded;

    /// <summary>Raised when a text phase is reached; the dialogue then waits for ContinueDialogue.</summary>
    public event Action<DialoguerTextData> onTextPhase;

    /// <summary>Raised by a message phase with its message and metadata; the dialogue then goes on by itself.</summary>
    public event Action<string, string> onMessageEvent;

    internal void RaiseStarted()
    {
        Action handler = onStarted;
        if (handler != null)
        {
            handler();
        }
    }

    internal void RaiseEnded()
    {
        Action handler = onEnded;
        if (handler != null)
        {
            handler();
        }
    }

    internal void RaiseTextPhase(DialoguerTextData data)
    {
        Action<DialoguerTextData> handler = onTextPhase;
        if (handler != null)
        {
            handler(data);
        }
    }

    internal void RaiseMessageEvent(string message, string metadata)
    {
        Action<string, string> handler = onMessageEvent;
        if (handler != null)
        {
            handler(message, metadata);
        }
    }
}
