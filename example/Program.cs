/*
 * Starts the game as Unity would and plays it from typed commands, a line each, until the input
 * ends: click play|next|retry, press|hold|release KEY (space, leftShift, e, 1, 2, 3, escape),
 * stick X Y, wait SECONDS, look, quit. An optional argument seeds the city.
 */
using System;
using System.Globalization;
using System.Linq;
using MaskGame.Example;
using MaskGame.Gameplay;
using UnityEngine;
using UnityEngine.InputSystem;

// The seed argument is parsed outside the try below, so a non-numeric argument ends the program
// with an exception.
var scene = GameScene.Build(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
// One frame runs the pending Start calls before the first screen is printed.
scene.Frame();
Console.WriteLine(scene.Screen());
for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    try
    {
        switch (words[0])
        {
            case "click":
                // A successful click is followed by one frame, so the new state settles before the
                // next command.
                if (scene.Click(words[1])) scene.Frame();
                else Console.WriteLine($"no {words[1]} button on screen");
                break;
            case "press":
                // Press and release happen with no frame between them. Hold keeps the key down
                // through any waits until release.
                InputDevices.Press("<Keyboard>/" + words[1]);
                InputDevices.Release("<Keyboard>/" + words[1]);
                break;
            case "hold":
                InputDevices.Press("<Keyboard>/" + words[1]);
                break;
            case "release":
                InputDevices.Release("<Keyboard>/" + words[1]);
                break;
            case "stick":
                // The stick is the gamepad's left stick, which the Move action is bound to.
                InputDevices.SetStick("<Gamepad>/leftStick", new Vector2(Number(words[1]), Number(words[2])));
                break;
            case "wait":
                scene.Wait(Number(words[1]));
                break;
            case "look":
                Look();
                break;
            case "quit":
                return;
            default:
                // An unknown command, a missing word (IndexOutOfRangeException) and an unparsable
                // number (FormatException) all lead to the usage line; other exceptions are not
                // caught.
                throw new FormatException();
        }
    }
    catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
    {
        Console.WriteLine("commands: click play|next|retry, press|hold|release KEY, stick X Y, wait SECONDS, look, quit");
    }
}

// The invariant culture makes "0.5" parse the same under any system locale.
static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

void Look()
{
    var player = scene.Player;
    Console.WriteLine(scene.Screen());
    Console.WriteLine($"time left {GameTimer.Instance.GetTimeLeft():0.0} s, score {ScoreManager.GetScore():0}");
    Console.WriteLine($"player at {player.transform.position} facing {player.transform.forward}, masks: "
        + string.Join(", ", Enumerable.Range(0, 3).Select(i => player.Inventory.GetMask(i)?.MaskName ?? "-")));
    foreach (var pickup in UnityEngine.Object.FindObjectsByType<MaskPickup>(FindObjectsSortMode.None))
    {
        Console.WriteLine($"mask {pickup.Mask.MaskName} at {pickup.transform.position}");
    }
    var heist = UnityEngine.Object.FindAnyObjectByType<Heist>();
    // Nothing is printed when no heist object exists.
    if (heist != null) Console.WriteLine($"heist point ({heist.HeistData.HeistName}) at {heist.transform.position}");
}
