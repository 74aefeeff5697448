/*
 * Drives the game from standard input in place of a phone: each typed line becomes one command
 * that adds a found AR plane, plays a touch sequence, presses a button by name, advances time, or
 * prints a text snapshot of the scene. Main calls Start once, which registers both scene builders
 * and loads the menu, and then feeds every line to Command. Each action ends by running at least
 * one frame of FrameSeconds, so the next command sees its effects. Look reads the live objects and
 * names colours by comparing them with the two team colours defined in Scenes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using Object = UnityEngine.Object;

/// <summary>
/// Starts the game in the menu and turns typed lines into found planes, touches and button presses.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame at 30 frames per second; each RunFrame called here advances Time.time by this
    /// amount times Time.timeScale.
    /// </summary>
    public const float FrameSeconds = 1f / 30;

    private const string Help = "commands: plane X Y Z | tap X Y | drag X1 Y1 X2 Y2 | press NAME | wait SECONDS | look";

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    public static void Start()
    {
        EngineLoop.AddScene("MainMenu", Scenes.MainMenu);
        EngineLoop.AddScene("GameAR", Scenes.GameAR);
        EngineLoop.Start("MainMenu");
        // EngineLoop.Start builds MainMenu at the end of its own zero-length frame, so the new
        // objects receive Start only in this extra frame.
        EngineLoop.RunFrame(FrameSeconds);
    }

    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every word after the first is parsed with the invariant culture, so "0.5" works in any
        // locale, and a non-number becomes NaN; for example "tap 10 x" gives [10, NaN], so numeric
        // is false and the help text prints.
        float[] numbers = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number) ? number : float.NaN).ToArray();
        // With no arguments the array is empty and numeric is true, so each case below also checks
        // the count.
        bool numeric = !numbers.Any(float.IsNaN);
        // A blank line yields null here, which falls through to the help text.
        switch (words.FirstOrDefault())
        {
            case "plane" when numeric && numbers.Length == 3:
                Plane(new Vector3(numbers[0], numbers[1], numbers[2]));
                break;
            case "tap" when numeric && numbers.Length == 2:
                // A tap is a drag whose two ends are the same, and Drag then skips the Moved
                // touch.
                Drag(numbers[0], numbers[1], numbers[0], numbers[1]);
                break;
            case "drag" when numeric && numbers.Length == 4:
                Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
                break;
            // Press takes the raw word, because a button name need not be a number.
            case "press" when words.Length == 2:
                Console.WriteLine(Press(words[1]) ? "pressed " + words[1] : "no button " + words[1] + " is shown");
                break;
            case "wait" when numeric && numbers.Length == 1:
                Wait(numbers[0]);
                break;
            case "look":
                Console.WriteLine(Look());
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    public static void Plane(Vector3 point)
    {
        // Needs an ARPlaneManager in the scene, and only the GameAR scene builds one.
        Object.FindObjectOfType<ARPlaneManager>().AddPlane(point);
        EngineLoop.RunFrame(FrameSeconds);
    }

    /// <summary>
    /// One finger goes down at the first point, moves to the second and lifts there; a tap when
    /// both points are the same.
    /// </summary>
    public static void Drag(float fromX, float fromY, float toX, float toY)
    {
        // Each phase runs its own frame, so a tap spends three frames (Began, Ended, then none)
        // and a drag spends four.
        Touch(TouchPhase.Began, fromX, fromY);
        if (fromX != toX || fromY != toY)
        {
            Touch(TouchPhase.Moved, toX, toY);
        }
        Touch(TouchPhase.Ended, toX, toY);
        // The touches are cleared after Ended, so the last frame sees no finger, as happens when a
        // finger is lifted.
        Input.touches = new Touch[0];
        EngineLoop.RunFrame(FrameSeconds);
    }

    public static void Touch(TouchPhase phase, float x, float y)
    {
        Input.touches = new[] { new Touch { phase = phase, position = new Vector2(x, y) } };
        EngineLoop.RunFrame(FrameSeconds);
    }

    /// <summary>
    /// Presses the shown button of that name; a hidden or unknown one does nothing.
    /// </summary>
    public static bool Press(string name)
    {
        // When several shown buttons share a name, such as the MainMenu buttons under PauseMenu
        // and GameOverScreen, the first one found is pressed.
        Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(item => item.gameObject.name == name);
        button?.onClick();
        // The frame runs even when no button matched, so the result tells only whether a press
        // happened.
        EngineLoop.RunFrame(FrameSeconds);
        return button != null;
    }

    public static void Wait(float seconds)
    {
        // Rounds up to whole frames: wait 0.05 runs two frames (at 0 and at about 0.033), and zero
        // or a negative wait runs none.
        for (float time = 0; time < seconds; time += FrameSeconds)
        {
            EngineLoop.RunFrame(FrameSeconds);
        }
    }

    public static string Look()
    {
        var lines = new List<string>();
        Transform[] shown = Object.FindObjectsOfType<Transform>();
        // Tower labels carry LookAtCam and are skipped here, because each tower line below already
        // shows its number.
        lines.AddRange(Object.FindObjectsOfType<Text>().Where(text => text.GetComponent<LookAtCam>() == null).Select(text => "text " + text.gameObject.name + ": " + text.text));
        lines.AddRange(Object.FindObjectsOfType<Slider>().Select(slider => "slider: " + slider.value + " of " + slider.minValue + " to " + slider.maxValue));
        lines.Add("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(button => button.gameObject.name)));
        string[] panels = { "Levels", "Credits", "MobilePhoneImage", "Placement", "StartIndicator", "StartSelector", "EndSelector", "PauseMenu", "GameOverScreen", "Victory_Container", "Defeat_Container" };
        // Only the listed panel names are reported, so the rest of the hierarchy does not clutter
        // the output.
        lines.Add("shown: " + string.Join(", ", shown.Select(item => item.gameObject.name).Where(panels.Contains)));
        Animator animator = Object.FindObjectOfType<Animator>();
        // Reports which of the two menu states layer 0 is in; with no Animator, as in GameAR, no
        // line is added.
        lines.AddRange(new[] { "StartGame", "ShowMenu" }.Where(state => animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName(state)).Select(state => "menu state: " + state));
        foreach (Tower tower in Object.FindObjectsOfType<Tower>())
        {
            // Gives screen coordinates rounded to whole pixels, so they can be typed straight back
            // into tap.
            Vector3 point = Camera.main.WorldToScreenPoint(tower.transform.position);
            lines.Add($"tower {tower.gameObject.name} at ({point.x:0}, {point.y:0}): {tower.numberText.text}, flag {ColourName(tower.flags.GetComponent<Renderer>().material.color)}");
        }
        lines.AddRange(Object.FindObjectsOfType<Unit>().GroupBy(unit => ColourName(unit.Team.teamColor)).Select(group => "soldiers " + group.Key + ": " + group.Count()));
        AudioSource music = Object.FindObjectOfType<AudioManager>().audioSource;
        lines.Add("music: " + music.clip.name + (music.isPlaying ? " playing" : " stopped") + " at volume " + music.volume);
        lines.Add("time scale: " + Time.timeScale);
        return string.Join(Environment.NewLine, lines);
    }

    private static string ColourName(Color color)
    {
        // Any colour other than the two team colours, including an unset one, is reported as
        // white.
        return color.Equals(Scenes.Blue) ? "blue" : color.Equals(Scenes.Red) ? "red" : "white";
    }
}
