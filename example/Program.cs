// The example host: it does the Unity player's part. It builds the scene in code, as the inspector
// would wire it, runs the frames, and hands the game the player's button presses, clicks and passing time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The game's scene, with frontSprites blank front sprites named front01, front02 and on.
    /// </summary>
    public static GameManager BuildScene(int frontSprites)
    {
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.MainMenuCanvas = new GameObject("menu").AddComponent<Canvas>();
        game.WinLevelCanvas = new GameObject("win").AddComponent<Canvas>();
        // The three canvases and the countdown text each get their own parentless object, and each
        // object starts active.
        game.LoseLevelCanvas = new GameObject("lose").AddComponent<Canvas>();
        game.GameWaveCountdownTextbox = new GameObject("countdown").AddComponent<Text>();

        GameObject prefab = new GameObject("Card");
        // Instantiate in the stub repoints fields that refer to the source's own components, so
        // every dealt copy's CardDisplayImage is that copy's Image, not the prefab's; the prefab
        // itself is never parented to the board, so it never appears on screen.
        CardItem card = prefab.AddComponent<CardItem>();
        card.CardDisplayImage = prefab.AddComponent<Image>();

        // The spawner's own transform is the board: Screen and Main read the dealt cards as its
        // children, in child order.
        game.spawner = new GameObject("Board").AddComponent<CardSpawner>();
        game.spawner.cardPrefab = card;
        game.spawner.matchManager = new GameObject("CardMatchManager").AddComponent<CardMatchManager>();
        game.spawner.cardBackSprite = new Sprite { name = "back" };
        game.spawner.possibleFrontSprites = new List<Sprite>();
        // With frontSprites 3 the names are front01, front02 and front03; with 0 the list stays
        // empty.
        for (int i = 1; i <= frontSprites; i++)
            game.spawner.possibleFrontSprites.Add(new Sprite { name = $"front{i:00}" });
        return game;
    }

    /// <summary>
    /// What the player sees: the active canvases, the level, the countdown and the board, card by card
    /// with the sprite it shows, * if matched, and its scale where that is not 1.
    /// </summary>
    public static string Screen(GameManager game)
    {
        List<string> shown = new List<string>();
        // Canvases are listed in the fixed order menu, win, lose, by their own activeSelf flag
        // only.
        foreach (Canvas canvas in new[] { game.MainMenuCanvas, game.WinLevelCanvas, game.LoseLevelCanvas })
            if (canvas.gameObject.activeSelf) shown.Add(canvas.gameObject.name);
        StringBuilder screen = new StringBuilder($"canvases: {(shown.Count > 0 ? string.Join(" ", shown) : "none")}");
        screen.Append($"\nlevel {game.currentLevel}, countdown: {game.GameWaveCountdownTextbox.text}");
        Transform board = game.spawner.transform;
        for (int i = 0; i < board.childCount; i++)
        {
            CardItem card = board.GetChild(i).GetComponent<CardItem>();
            // A new row starts every 8 cards, so 20 cards print as rows of 8, 8 and 4; the first
            // row's line break also separates the board from the countdown line.
            screen.Append(i % 8 == 0 ? "\n" : "  ").Append($"{i}:{card.CardDisplayImage.sprite.name}");
            if (card.IsMatched) screen.Append('*');
            // Only the x scale is checked, so a hovered card at 1.05 prints as " x1.05".
            if (card.transform.localScale.x != 1) screen.Append($" x{card.transform.localScale.x}");
        }
        return screen.ToString();
    }

    private static void Run(double seconds)
    {
        // Time is played in frames of 0.02 s with the remainder as the last frame, so 0.05 s runs
        // as 0.02, 0.02 and about 0.01; zero or negative time runs no frames.
        for (; seconds > 0; seconds -= 0.02)
            PlayerLoop.Step((float)Math.Min(seconds, 0.02));
    }

    public static void Main(string[] args)
    {
        // A first argument that is not an integer makes int.Parse throw before any scene exists.
        GameManager game = BuildScene(args.Length > 0 ? int.Parse(args[0]) : 20);
        bool quit = false;
        Application.quitting += () => quit = true;
        // This frame runs Start on every behaviour BuildScene added, so the first screen shows the
        // state after Start.
        PlayerLoop.Step(0);
        Console.WriteLine(Screen(game));

        Stopwatch sinceLast = Stopwatch.StartNew();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // The wall time spent waiting for input is played before the command, so the countdown
            // follows real time; restarting the stopwatch right after keeps that time from being
            // played twice.
            Run(sinceLast.Elapsed.TotalSeconds);
            sinceLast.Restart();
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "";
            Transform board = game.spawner.transform;
            int index = -1;
            double seconds = 0;
            if (command == "click" || command == "enter" || command == "exit")
            {
                // A card command needs exactly one index inside the board; anything else prints a
                // message and skips the frame and the screen.
                if (words.Length != 2 || !int.TryParse(words[1], out index) || index < 0 || index >= board.childCount)
                {
                    Console.WriteLine($"no such card on the board: {line}");
                    continue;
                }
            }
            else if (command == "wait" && (words.Length != 2 || !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)))
                command = "";

            // index stays -1 for every command but click, enter and exit, so only those look up a
            // card.
            CardItem card = index >= 0 ? board.GetChild(index).GetComponent<CardItem>() : null;
            switch (command)
            {
                case "start": game.OnStartButtonPress(); break;
                case "next": game.OnNextLevelButtonPress(); break;
                case "retry": game.OnRetryButtonPress(); break;
                case "menu": game.OnReturnToMenuButtonPress(); break;
                case "quit": game.OnQuitButtonPress(); break;
                case "click": card.OnPointerClick(new PointerEventData()); break;
                case "enter": card.OnPointerEnter(new PointerEventData()); break;
                case "exit": card.OnPointerExit(new PointerEventData()); break;
                case "wait": Run(seconds); break;
                default:
                    Console.WriteLine($"unknown command: {line}");
                    continue;
            }
            // Checking quit here stops the loop before another frame or screen once the quit
            // button has raised Application.quitting.
            if (quit) break;
            // A zero-length frame runs Start on anything the command created and carries out
            // queued Destroys, so the screen shows the board as it stands after the command.
            PlayerLoop.Step(0);
            Console.WriteLine(Screen(game));
        }
    }
}
