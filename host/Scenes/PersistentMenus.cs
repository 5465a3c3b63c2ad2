using UnityEngine;

/// <summary>
/// The boot scene's menus: pop-ups, options, pause, assist and the control tips overlay.
/// </summary>
public static partial class Persistent
{
    public static void BuildMenus(Transform root)
    {
        Ui.Add<PopUpManager>("PopUpManager", root);
        Ui.Add<OptionsManager>("OptionsManager", root);
        Ui.Obj("PauseMenuManager", root).AddComponent<PopUpWindow>().gameObject.AddComponent<PauseMenuManager>();
        Ui.Add<AssistManager>("AssistManager", root);
    }
}
