using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game in the terminal: builds the scene, runs frames until the game waits for the
/// player, prints what appeared and turns typed commands into touches.
/// </summary>
public class Example {
    public const float FRAME = 1 / 30f;

    private readonly SceneBuilder.Scene scene;
    public SceneBuilder.Scene Scene { get { return scene; } }
    private readonly HashSet<Text> shown = new HashSet<Text>();
    private readonly List<Button> options = new List<Button>();
    private string infoLine = string.Empty;
    private bool paywallShown, newOptions;

    public Example(SceneBuilder.Scene scene) {
        this.scene = scene;
    }

    public static void Main() {
        Example game = new Example(SceneBuilder.Build());
        game.scene.root.SetActive(true);
        game.RunUntilWaiting();
        string command;
        while ((command = Console.ReadLine()) != null) {
            command = command.Trim().ToLowerInvariant();
            if (command == "quit") {
                EngineHost.Pause(true);
                return;
            }
            if (!game.Do(command)) Console.WriteLine("? " + command);
            game.RunUntilWaiting();
        }
        EngineHost.Pause(true);
    }

    /// <summary>
    /// Runs one typed command; false when it is not one.
    /// </summary>
    public bool Do(string command) {
        int option;
        string[] bits = command.Split(' ');
        if (int.TryParse(command, out option)) {
            if (option < 1 || option > options.Count) return false;
            Tap(options[option - 1]);
        } else if (command == "swipe") {
            bool main = ChannelSwiping.I.onMainChannel;
            Vector2 from = new Vector2(main ? 900 : 180, 960), to = new Vector2(main ? 180 : 900, 960);
            EngineHost.Swipe(from, to, 10);
        } else if (command == "yes") {
            Tap(scene.yes);
        } else if (command == "no") {
            Tap(scene.no);
        } else if (command == "hanna") {
            Tap(scene.hanna);
        } else if (command == "dots") {
            if (scene.tutorial != null) Tap(scene.tutorial);
            DragThroughLandmarks();
        } else if (bits[0] == "wait" && bits.Length == 2 && float.TryParse(bits[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
            Run(seconds);
        } else {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Taps at the button's place on the screen, as a finger would.
    /// </summary>
    public void Tap(Component target) {
        EngineHost.Tap(target.transform.position);
        Run(0.2f);
    }

    /// <summary>
    /// Drags a finger through the minigame's first count landmarks (all by default), starting
    /// upward so the drag is not taken for a swipe, and resting on each landmark until the line
    /// has caught up.
    /// </summary>
    public void DragThroughLandmarks(int count = int.MaxValue) {
        Vector2 start = scene.landmarks[0].transform.position;
        EngineHost.Touch(start, TouchPhase.Began);
        EngineHost.Step(FRAME);
        EngineHost.Touch(start + new Vector2(0, 30), TouchPhase.Moved);
        EngineHost.Step(FRAME);
        Vector2 position = start;
        for (int l = 0; l < scene.landmarks.Length && l < count; l++) {
            position = scene.landmarks[l].transform.position;
            for (int i = 0; i < 30; i++) {
                EngineHost.Touch(position, TouchPhase.Moved);
                EngineHost.Step(FRAME);
            }
        }
        EngineHost.Touch(position, TouchPhase.Ended);
        EngineHost.Step(FRAME);
    }

    /// <summary>
    /// Runs frames until the game waits for the player: right after a choice is shown, or after
    /// twelve quiet seconds (a downtime takes ten).
    /// </summary>
    public void RunUntilWaiting() {
        float quiet = 0;
        for (float t = 0; t < 120 && quiet < 12; t += FRAME) {
            EngineHost.Step(FRAME);
            newOptions = false;
            if (PrintNew()) {
                quiet = 0;
                if (newOptions) {
                    Run(0.2f);
                    return;
                }
            } else {
                quiet += FRAME;
            }
        }
    }

    public void Run(float seconds) {
        for (float t = 0; t < seconds; t += FRAME) {
            EngineHost.Step(FRAME);
            PrintNew();
        }
    }

    /// <summary>
    /// Every text in Hanna's feed, top to bottom: messages, busy notes and options.
    /// </summary>
    public List<string> FeedTexts() {
        return new List<Text>(scene.feed.GetComponentsInChildren<Text>()).ConvertAll(t => t.text);
    }

    /// <summary>
    /// Prints the feed's new texts, numbering the options of a new decision, the military info
    /// line when it changes, and the paywall. True when something was printed.
    /// </summary>
    public bool PrintNew() {
        bool printed = false;
        foreach (Text text in scene.feed.GetComponentsInChildren<Text>()) {
            if (shown.Contains(text) || string.IsNullOrEmpty(text.text)) continue;
            shown.Add(text);
            printed = true;
            GUI_Decision_Button option = text.GetComponentInParent<GUI_Decision_Button>();
            if (option == null) {
                Console.WriteLine(text.text);
                continue;
            }
            if (options.Count > 0 && options[0].transform.parent != option.transform.parent) options.Clear();
            options.Add(option.GetComponent<Button>());
            newOptions = true;
            Console.WriteLine("  [" + options.Count + "] " + text.text + (option is GUI_Decision_Button_Timer ? " (timed)" : ""));
        }
        string info = (scene.infoLeft.text + " " + scene.infoRight.text).Trim();
        if (info != infoLine) {
            infoLine = info;
            if (info.Length > 0) Console.WriteLine("[military] " + info);
            printed = true;
        }
        if (scene.paywall.activeSelf && !paywallShown) {
            paywallShown = printed = true;
            Console.WriteLine("[paywall] The story goes on in the full version.");
        }
        return printed;
    }
}
