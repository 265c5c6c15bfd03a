using UnityEngine;

/// <summary>The pause menu's settings and the island's debug console, hover outlines.</summary>
public static partial class Scenes
{
    /// <summary>
    /// The debug console that the DebugConsole key opens, its input field and completion text hidden until then, and
    /// the debugger's canvas that its "debug" command shows.
    /// </summary>
    public static DebugConsole DebugTools()
    {
        DebugConsole console = Wire(Ui<DebugConsole>("DebugConsole", null));
        console.inputField.gameObject.SetActive(false);
        console.completionText = Ui<TMPro.TextMeshProUGUI>("Completion", console.transform);
        console.completionText.gameObject.SetActive(false);
        CustomDebugger debugger = Ui<Canvas>("CustomDebugger", null).gameObject.AddComponent<CustomDebugger>();
        debugger.debugText = Ui<TMPro.TextMeshProUGUI>("Text", debugger.transform);
        return console;
    }

    /// <summary>The manager that draws the hover outlines after the main camera renders, with blank outline and depth materials.</summary>
    private static void Highlights()
    {
        CheddarHighlightManager highlights = Add<CheddarHighlightManager>("CheddarHighlightManager");
        Set(highlights, "applyOutline", new Material((Shader)null));
        Set(highlights, "addDepth", new Material((Shader)null));
    }
}
