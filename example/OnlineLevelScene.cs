// The host's part: the online level challenge scene as the scene file holds it, the player's typed input
// passed in, and what the screen shows.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using static OnlineLevelChallengeManager;

public class OnlineLevelScene
{
    /// <summary>
    /// The name the level scene must have; Screen and Program.Main compare the active scene's name
    /// against it to tell whether play goes on.
    /// </summary>
    public const string NAME = "OnlineLevelChallenge";
    /// <summary>
    /// Names of the children made under the target; LevelShapeshifterHolder keys its shape
    /// dictionary by these names.
    /// </summary>
    public static readonly string[] SHAPES = { "Circle", "Square", "Triangle" };

    public GameObject panel, target, placeholder, goal, glow;
    public UIMenuForOnlineLevel menu;
    public UIRatingPanel rating;
    public UIMessageBoxController messageBox;
    public UIWaitingMask mask;
    public UIWindSettingOnlineMode wind;

    // Every field is set before Awake, which runs when the root becomes active.
    public static OnlineLevelScene Build(string serverAddress)
    {
        SceneManager.LoadScene(NAME);
        OnlineLevelScene scene = new OnlineLevelScene();
        GameObject root = new GameObject("UI Root");
        root.SetActive(false);
        root.AddComponent<UIRoot>();

        Child("ServerManager", root).AddComponent<ServerManager>().serverAddress = serverAddress;
        scene.menu = Child("Menu", root).AddComponent<UIMenuForOnlineLevel>();
        scene.menu.infoObjsGO = Child("Info", scene.menu.gameObject);
        // The info object starts hidden, so Screen lists it only after ShowInfo, and then only
        // while the menu itself is also shown.
        scene.menu.infoObjsGO.SetActive(false);
        scene.rating = Child("RatingPanel", root).AddComponent<UIRatingPanel>();
        scene.messageBox = Child("MessageBox", root).AddComponent<UIMessageBoxController>();
        scene.mask = Child("WaitingMask", root).AddComponent<UIWaitingMask>();
        scene.wind = Child("WindPanel", root).AddComponent<UIWindSettingOnlineMode>();

        scene.panel = Child("Panel", root);
        scene.placeholder = Child("TargetPlaceHolder", root);
        scene.target = Child("Target", root);
        scene.target.AddComponent<GamePlayPhysics>();
        scene.target.AddComponent<Collider>();
        // Each shape is an active child of the target, so the target holds all three until
        // SetShapeList hides the unselected ones.
        foreach (string shape in SHAPES) Child(shape, scene.target);
        scene.goal = Child("Goal", root);
        scene.goal.AddComponent<Collider>();
        scene.glow = Child("EntryGlow", scene.goal);
        scene.glow.SetActive(false);
        // The goal holds the glow so that Goal.OnTriggerEnter can switch it on, and
        // Goal.HideEntryGlowCoroutine later switches it off.
        scene.goal.AddComponent<Goal>().entryGlowGO = scene.glow;

        // The manager is handed the same panel, target, placeholder and goal objects that Screen
        // later reads back.
        OnlineLevelChallengeManager manager = Child("OnlineLevelChallengeManager", root).AddComponent<OnlineLevelChallengeManager>();
        manager.panelGO = scene.panel;
        manager.targetGO = scene.target;
        manager.targetPlaceHolderGO = scene.placeholder;
        manager.goalGO = scene.goal;

        // Activating the root runs each Awake: every panel deriving from UIPanelBase hides itself,
        // and the static instances of Goal, GamePlayPhysics and the panels are set.
        root.SetActive(true);
        return scene;
    }

    /// <summary>
    /// The new object is active by default, so it counts as active in the hierarchy once all its
    /// ancestors are.
    /// </summary>
    private static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// The first space-separated word picks the action, and only rate reads a second word, parsed
    /// as an integer; for example, "rate 4" calls OnRateClick(4) if the rating panel is shown.
    /// </summary>
    public void Input(string line)
    {
        string[] words = line.Trim().Split(' ');
        switch (words[0])
        {
            case "tap": Host.Click(); break;
            case "goal": // as the engine's physics reports it, to both sides
                // Nothing happens while the shapeshifter is out of play; otherwise the goal lights
                // its glow and GamePlayPhysics raises onEnterGoal once, because it clears
                // isTransformable.
                if (target.activeInHierarchy)
                {
                    goal.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
                    target.SendMessage("OnTriggerEnter", goal.GetComponent<Collider>());
                }
                break;
            case "rate": Press(rating, () => rating.OnRateClick(int.Parse(words[1]))); break;
            // Unlike the other buttons this one skips Press, since the menu is the panel it opens.
            case "menu": menu.Show(); break; // the HUD's button
            case "close": Press(menu, menu.Hide); break;
            case "skip": Press(menu, menu.OnSkipClick); break;
            case "last": Press(menu, menu.OnPlayLastClick); break;
            case "info": Press(menu, menu.ShowInfo); break;
            case "hideinfo": Press(menu, menu.HideInfo); break;
            case "ok": Press(messageBox, messageBox.OnOkClick); break;
            default: Console.WriteLine("unknown input: " + line); break;
        }
    }

    /// <summary>
    /// A button acts only while its own panel is active (activeSelf); otherwise the panel's name is
    /// printed, for example "MessageBox is not shown".
    /// </summary>
    private static void Press(UIPanelBase panel, Action button)
    {
        if (panel.gameObject.activeSelf) button();
        else Console.WriteLine(panel.gameObject.name + " is not shown");
    }

    /// <summary>
    /// When another scene is active, only the scene line is returned, and Program.Main stops on
    /// that.
    /// </summary>
    public string Screen()
    {
        StringBuilder text = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        if (SceneManager.GetActiveScene().name != NAME) return text.ToString();

        // The level values are static members of OnlineLevelChallengeManager, reached through the
        // using static directive.
        text.AppendFormat("level {0} \"{1}\" by {2}, rating {3} ({4} ratings), minimum taps {5}, taps {6}\n",
            currentLvGlobalID, currentLvName, currentLvAuthor, currentLvRatting, currentLvRattingCount, minimumTaps, tapCount);
        text.AppendLine("wind " + wind.windForce + " toward " + wind.windRotation);
        // The goal comes first, then each panel child in order; each line gives the transform, the
        // widget size when there is a UIWidget, and the position of each direct child.
        foreach (Transform item in Enumerable.Range(0, panel.transform.childCount).Select(panel.transform.GetChild).Prepend(goal.transform))
        {
            UIWidget widget = item.GetComponent<UIWidget>();
            text.Append(item.gameObject.name + " at " + item.localPosition + " rotation " + item.localRotation + " scale " + item.localScale);
            if (widget != null) text.Append(" size " + widget.width + "x" + widget.height);
            for (int i = 0; i < item.childCount; i++) text.Append(" " + item.GetChild(i).gameObject.name + " at " + item.GetChild(i).localPosition);
            text.AppendLine();
        }
        text.AppendLine("shapeshifter at " + placeholder.transform.localPosition + ", shapes "
            + string.Join(", ", selectedShapes.Select(shape => shape.shapeGO.name)) + (target.activeSelf ? ", in play" : ""));
        // Here activeInHierarchy is used, so the info object counts only while the menu is shown,
        // and the glow only while the goal is active.
        text.AppendLine("shown: " + string.Join(", ", new[] { menu.gameObject, menu.infoObjsGO, rating.gameObject, messageBox.gameObject, mask.gameObject, glow }
            .Where(go => go.activeInHierarchy).Select(go => go.name)));
        // The message is the last text passed to ShowNotification.
        if (messageBox.gameObject.activeSelf) text.AppendLine("message: " + messageBox.message);
        return text.ToString();
    }
}
