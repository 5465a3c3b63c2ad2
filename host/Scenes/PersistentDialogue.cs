using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The boot scene's dialogue manager and its UI: the black background, the two name labels, the
/// subtitle, the choice buttons, the notifiers, the "to be continued" image and the actor prefabs
/// that ActorEnter copies. The tweens the dialogue waits on call back as the inspector wires them:
/// the subtitle's FADEIN and CHANGE → OnSubtitleDisplayed, a box's OPEN → DialogueBox.OnFinishOpening,
/// an actor's INTROMOVE* → DialogueActor.OnFinishedEntering, its MOVEOUT* → DialogueActorExit.
/// </summary>
public static partial class Persistent
{
    /// <summary>
    /// The dialogue portraits: actor name, then the speaker names the data gives it.
    /// </summary>
    public static readonly string[][] DialogueActors =
    {
        new[] { "Lionel", "Lionel", "Armored Guy" },
        new[] { "Faindrel", "Faindrel", "Fain", "Hooded Girl", "Sleeping Girl" },
        new[] { "Fritz", "Fritz", "Lord Snicklefritz", "Rabbit Dude", "Sneakerpits" },
        new[] { "DarkEcho", "Dark Echo", "\"Dark Echo\"", "Red Scarfed Man" },
        new[] { "Guill", "Guill", "Gil" },
        new[] { "Creator", "The Creator", "Mysterious Man" },
    };

    const float DialogueTweenTime = 0.5f;

    public static void BuildDialogue(Transform root)
    {
        var manager = Ui.Add<DialogueManager>("DialogueManager", root);
        Transform canvas = Ui.Add<Canvas>("DialogueCanvas", manager.transform).transform;

        manager.dialogueCharacters = new List<DialogueCharacter>();
        manager.cutsceneObjects = new List<CutsceneObject>();
        manager.interactableObjects = new List<Interactable>();
        manager.dialogueEventTriggerObjects = new List<DialogueEventObject>();
        manager.activeActorsList = new List<DialogueActor>();
        manager.colors = new[] { new Color(0.6f, 0f, 0f, 1f) };
        manager.dialogueBoxSprites = Ui.Sprites(2);

        CanvasGroup blackBG = Ui.Group("BlackBG", canvas, 0f);
        Ui.Add<Image>("Image", blackBG.transform).color = Color.black;
        manager.blackBGDoTweenInstance = DialogueFade(blackBG.gameObject, "FADEIN", 1f);
        DialogueFade(blackBG.gameObject, "FADEOUT", 0f);

        manager.leftActorPosition = Ui.Obj("LeftActorPosition", canvas).transform;
        manager.rightActorPosition = Ui.Obj("RightActorPosition", canvas).transform;
        manager.actor3Pos = Ui.Obj("Actor3Position", canvas).transform;
        manager.actor4Pos = Ui.Obj("Actor4Position", canvas).transform;

        manager.leftNameText = Ui.Tmp("LeftName", canvas);
        manager.leftNameDoTweenInstance = DialogueNameTweens(manager.leftNameText);
        manager.rightNameText = Ui.Tmp("RightName", canvas);
        manager.rightNameDotWeenInstance = DialogueNameTweens(manager.rightNameText);

        manager.subtitleText = Ui.Tmp("Subtitle", canvas);
        GameObject subtitle = manager.subtitleText.gameObject;
        subtitle.AddComponent<CanvasGroup>().alpha = 0f;
        manager.subtitleTextDoTweenInstance = DialogueFade(subtitle, "FADEIN", 1f, manager.OnSubtitleDisplayed);
        DialogueFade(subtitle, "FADEOUT", 0f);
        // Out and back in while the text is swapped; made after FADEOUT, so it wins when both play.
        var change = DialogueFade(subtitle, "CHANGE", 0f, manager.OnSubtitleDisplayed);
        change.duration = 0.3f;
        change.loops = 2;
        change.loopType = LoopType.Yoyo;
        Ui.Tween(subtitle, "CLEAR", DOTweenAnimationType.Text, 0f);

        BuildDialogueChoices(manager, canvas);

        manager.cutsceneFastForwardNotifier = Ui.Obj("CutsceneFastForwardNotifier", canvas, false);
        manager.cutsceneSkipNotifier = Ui.Obj("CutsceneSkipNotifier", canvas, false);
        manager.showControlsNotifier = Ui.Obj("ShowControlsNotifier", canvas, false);
        manager.toBeContinuedImage = Ui.Image("ToBeContinued", canvas, false).gameObject;

        // Prefab assets: kept under an inactive holder so they never wake; ActorEnter copies them.
        Transform prefabs = Ui.Obj("ActorPrefabs", manager.transform, false).transform;
        manager.actors = Ui.Many(DialogueActors.Length, i => BuildDialogueActor(prefabs, DialogueActors[i]));
    }

    /// <summary>
    /// Three choice buttons, hidden until a line has choices. Selecting one calls SelectChoice with
    /// its index; clicking it continues the dialogue and hides the choices. The panel's fade-in
    /// selects the first button, so the keyboard picks among them.
    /// </summary>
    static void BuildDialogueChoices(DialogueManager manager, Transform canvas)
    {
        CanvasGroup panel = Ui.Group("Choices", canvas, 0f);
        manager.choicesButtons = new Button[3];
        manager.choicesTexts = new TextMeshProUGUI[3];
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            Button button = Ui.Button("Choice" + i, panel.transform, null, "");
            manager.choicesButtons[i] = button;
            manager.choicesTexts[i] = button.GetComponentInChildren<TextMeshProUGUI>(true);
            var selectEntry = new EventTrigger.Entry { eventID = EventTriggerType.Select };
            selectEntry.callback.AddListener(data => manager.SelectChoice(index));
            button.gameObject.AddComponent<EventTrigger>().triggers.Add(selectEntry);
            button.onClick.AddListener(manager.ContinueDialogueWithChoice);
            button.onClick.AddListener(() => HideDialogueChoices(manager));
            button.gameObject.SetActive(false);
        }
        Ui.Chain(false, manager.choicesButtons);
        manager.choicesObjectDoTweenInstance = DialogueFade(panel.gameObject, "FADEIN", 1f, () => manager.choicesButtons[0].Select());
        DialogueFade(panel.gameObject, "FADEOUT", 0f);
    }

    static void HideDialogueChoices(DialogueManager manager)
    {
        foreach (Button button in manager.choicesButtons)
            button.gameObject.SetActive(false);
        if (EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(null);
        manager.choicesObjectDoTweenInstance.DORestartById("FADEOUT");
    }

    /// <summary>
    /// A dialogue portrait prefab: the face parts, two speech bubbles (left and right, two levels
    /// below the actor, as DialogueBox expects) and the entry, exit and shake tweens.
    /// </summary>
    static DialogueActor BuildDialogueActor(Transform parent, string[] names)
    {
        var actor = Ui.Add<DialogueActor>(names[0], parent);
        GameObject go = actor.gameObject;
        go.AddComponent<CanvasGroup>();
        DialogueFade(go, "FADEIN", 1f);
        DialogueFade(go, "FADEOUT", 0f);
        foreach (string id in new[] { "INTROMOVE", "INTROMOVELEFT", "INTROMOVERIGHT" })
            Ui.Tween(go, id, DOTweenAnimationType.None, DialogueTweenTime, actor.OnFinishedEntering);
        var exit = go.AddComponent<DialogueActorExit>();
        foreach (string id in new[] { "MOVEOUTLEFT", "MOVEOUTRIGHT" })
            Ui.Tween(go, id, DOTweenAnimationType.None, DialogueTweenTime, exit.OnFinishedExiting);
        foreach (string id in new[] { "SHAKE", "BUMP" })
            Ui.Tween(go, id, DOTweenAnimationType.None, DialogueTweenTime);

        actor.actorName = names[0];
        actor.actorAliases = names[1..];
        actor.nameTextColor = Color.white;
        actor.isCharacter = true;
        actor.headImage = Ui.Image("Head", actor.transform);
        actor.eyebrowsImage = Ui.Image("Eyebrows", actor.transform);
        actor.eyesImage = Ui.Image("Eyes", actor.transform);
        actor.mouthImage = Ui.Image("Mouth", actor.transform);
        actor.mouthImage2 = Ui.Image("Mouth2", actor.transform, false);
        actor.headSprites = Ui.Sprites(4);
        actor.eyebrowsSprites = Ui.Sprites(3);
        actor.eyesSprites = Ui.Sprites(6);
        actor.moutheSprites = Ui.Sprites(4);
        actor.normalTalkSprites = Ui.Sprites(3);
        actor.frownTalkSprites = Ui.Sprites(3);
        actor.grinTalkSprites = Ui.Sprites(3);
        actor.laughTalkSprites = Ui.Sprites(3);
        actor.leftDialogueBox = BuildDialogueBox(actor.transform, "Left");
        actor.rightDialogueBox = BuildDialogueBox(actor.transform, "Right");
        return actor;
    }

    static DialogueBox BuildDialogueBox(Transform actor, string side)
    {
        Transform holder = Ui.Obj(side + "BoxHolder", actor).transform;
        var box = Ui.Add<DialogueBox>(side + "DialogueBox", holder);
        GameObject go = box.gameObject;
        go.AddComponent<CanvasGroup>().alpha = 0f;
        // DialogueBox reads its first tween as the one to pause and restart by id.
        Ui.Tween(go, "OPEN", DOTweenAnimationType.None, DialogueTweenTime, box.OnFinishOpening);
        DialogueFade(go, "FADEIN", 1f);
        Ui.Tween(go, "CLOSE", DOTweenAnimationType.None, DialogueTweenTime, box.OnFinishClosing);
        DialogueFade(go, "FADEOUT", 0f);
        foreach (string id in new[] { "SCALEUP", "DEFAULTSCALE", "SHAKE", "CHOICE" })
            Ui.Tween(go, id, DOTweenAnimationType.None, DialogueTweenTime);
        Ui.Image("BoxImage", box.transform);
        Ui.Tmp("Text", box.transform);
        return box;
    }

    /// <summary>
    /// A name label's tweens: slide in, slide out, and CLEAR, which empties the label.
    /// </summary>
    static DOTweenAnimation DialogueNameTweens(TextMeshProUGUI label)
    {
        var intro = Ui.Tween(label.gameObject, "INTROMOVE", DOTweenAnimationType.None, DialogueTweenTime);
        Ui.Tween(label.gameObject, "MOVEOUT", DOTweenAnimationType.None, DialogueTweenTime);
        Ui.Tween(label.gameObject, "CLEAR", DOTweenAnimationType.Text, 0f);
        return intro;
    }

    static DOTweenAnimation DialogueFade(GameObject on, string id, float alpha, UnityEngine.Events.UnityAction onComplete = null)
    {
        var tween = Ui.Tween(on, id, DOTweenAnimationType.Fade, DialogueTweenTime, onComplete);
        tween.endValueFloat = alpha;
        return tween;
    }
}

/// <summary>
/// The calls an actor prefab's exit tweens make when they end, as its inspector wires them: the
/// actor leaves the dialogue manager's active list (RemoveActorFromActiveList) and switches itself
/// off, so its next entrance makes a fresh copy that plays its entry again.
/// </summary>
public class DialogueActorExit : MonoBehaviour
{
    public void OnFinishedExiting()
    {
        DialogueManager.instance.RemoveActorFromActiveList(GetComponent<DialogueActor>().actorName);
        gameObject.SetActive(false);
    }
}
