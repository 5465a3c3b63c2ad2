// Stand-in for the Dialoguer package's DialoguerTextData (what a text phase hands to onTextPhase).

/// <summary>
/// One line of dialogue. Every string is non-null (empty when the data leaves it blank); choices is null
/// when the line has no choices.
/// </summary>
public class DialoguerTextData
{
    public readonly string text;
    public readonly string[] choices;
    public readonly string metadata;
    public readonly string portrait;
    public readonly string name;
    public readonly string theme;
    public readonly bool newWindow;

    internal DialoguerTextData(string text, string[] choices, string metadata, string portrait, string name, string theme, bool newWindow)
    {
        this.text = text ?? string.Empty;
        this.choices = choices;
        this.metadata = metadata ?? string.Empty;
        this.portrait = portrait ?? string.Empty;
        this.name = name ?? string.Empty;
        this.theme = theme ?? string.Empty;
        this.newWindow = newWindow;
    }
}
