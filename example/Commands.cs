/*
 * Turns one typed line into an action on the running scene and returns what that action wrote to
 * the console. Execute captures standard output around Run, which picks the action by the first
 * word. Any first word it doesn't know names an object whose button Tap presses by calling the
 * method the button is bound to. Show writes the canvas tree, then the round's spinners.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The typed commands of the start: taps on the buttons bound to the scripts' methods, typing, the
/// finger on the joystick, waiting and the screen as text.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Shared by touch, drag and release, so release ends the drag where the last touch or drag
    /// left it.
    /// </summary>
    private static readonly PointerEventData finger = new PointerEventData();

    /// <summary>
    /// Runs one command and returns what it printed.
    /// </summary>
    public static string Execute(string line)
    {
        // At most three words, and the third keeps its spaces: "type NameInput Big Bob" sets the
        // text "Big Bob". A blank line runs nothing.
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";

        // The old writer is put back in the finally block even when the command throws.
        var output = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Run(words);
        }
        catch (Exception exception)
        {
            // Failures become an output line. An exception from a method called through reflection
            // arrives wrapped, so its inner message is the one shown.
            printed.WriteLine("Error: " + (exception.InnerException ?? exception).Message);
        }
        finally
        {
            Console.SetOut(output);
        }

        return printed.ToString();
    }

    private static void Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;

            case "show":
                Console.Write(Show());
                break;

            case "type":
                Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;

            case "touch":
                finger.position = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                InGameUIManager.instance.ClickMoveJoystick(finger);
                break;

            case "drag":
                finger.position = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                InGameUIManager.instance.moveJoystick.OnDrag(finger);
                break;

            case "release":
                InGameUIManager.instance.moveJoystick.OnEndDrag(finger);
                break;

            default:
                // Object, method, optional argument: "Menu ClickExitButton 1" presses the button
                // under Menu that is bound to ClickExitButton with "1".
                Tap(Find(words[0]), words[1], words.Length > 2 ? words[2] : null);
                break;
        }
    }

    private static GameObject Find(string name)
    {
        return Engine.Find(name) ?? throw new ArgumentException("no active object named " + name);
    }

    /// <summary>
    /// Presses the button under the object that is bound to the method and argument. As the event
    /// system does, it clicks only a button that is active and interactable.
    /// </summary>
    private static void Tap(GameObject target, string methodName, string argument)
    {
        // Hidden buttons match too, so the error below can say hidden or locked rather than
        // missing. Arguments compare ignoring case, and null matches only null.
        var buttons = Buttons(target.transform)
            .Where(b => b.onClick != null && b.onClick.methodName == methodName &&
                        string.Equals(b.onClick.argument, argument, StringComparison.OrdinalIgnoreCase))
            .ToArray();
        if (buttons.Length == 0)
            throw new ArgumentException($"{target.name} has no button bound to {methodName} {argument}");

        // The first active, interactable match is pressed; otherwise the first match gives the
        // reason.
        var button = buttons.FirstOrDefault(b => b.gameObject.activeInHierarchy && b.interactable) ??
                     throw new ArgumentException($"the {methodName} button {buttons[0].name} is " +
                                                 (buttons[0].gameObject.activeInHierarchy ? "locked" : "hidden"));

        var call = button.onClick;
        // Chosen by name and arity: no parameter without an argument, one with it.
        var method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .First(m => m.Name == call.methodName && m.GetParameters().Length == (call.argument == null ? 0 : 1));
        // Converted with the invariant culture, so "true" becomes a bool and "-1" an int when the
        // parameter has that type.
        var arguments = method.GetParameters()
            .Select(parameter => Convert.ChangeType(call.argument, parameter.ParameterType, CultureInfo.InvariantCulture))
            .ToArray();
        method.Invoke(call.target, arguments);
    }

    /// <summary>
    /// Depth first, each node before its children, inactive nodes included.
    /// </summary>
    private static IEnumerable<Button> Buttons(Transform node)
    {
        var button = node.GetComponent<Button>();
        if (button != null)
            yield return button;
        for (var i = 0; i < node.childCount; i++)
            foreach (var child in Buttons(node.GetChild(i)))
                yield return child;
    }

    /// <summary>
    /// The screen as text: the active objects under the canvas with their texts and images, then
    /// during a round each spinner.
    /// </summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        // The canvas root is written even when inactive.
        ShowNode(Engine.Find("Canvas").transform, 0, screen);

        if (GameManager.instance.currentGameState == GameManager.GameState.Game)
        {
            foreach (var player in GameManager.instance.playerList.Where(p => p.gameObject.activeInHierarchy))
            {
                // Team colour in Teams, tag colour in Tag, nothing otherwise.
                var side = GameManager.instance.currentGameMode == GameManager.GameMode.Teams
                    ? " " + player.currentTeamModeColor
                    : GameManager.instance.currentGameMode == GameManager.GameMode.Tag
                        ? " " + player.currentTagModeColor
                        : "";
                var looks = player.playerMeshFilter.mesh ? $" [{player.playerMeshFilter.mesh.name}, {player.nickNameTextMesh.font?.name}]" : "";
                screen.AppendLine($"Spinner {player.gameObject.name} \"{player.name}\" score {player.currentScore} at {player.transform.position}{side}{looks}");
            }
        }

        return screen.ToString();
    }

    private static void ShowNode(Transform node, int depth, StringBuilder screen)
    {
        // Two spaces per level, so depth 2 starts with four.
        var line = new string(' ', depth * 2) + node.name;
        var text = node.GetComponent<Text>();
        if (text != null)
            line += $": \"{text.text}\"" + (text.font ? $" [{text.font.name}]" : "");
        var input = node.GetComponent<InputField>();
        if (input != null)
            line += $": \"{input.text}\"";
        var image = node.GetComponent<Image>();
        if (image != null && image.sprite)
            line += $" <{image.sprite.name ?? $"{image.sprite.texture.width}x{image.sprite.texture.height} image"}>";
        var button = node.GetComponent<Button>();
        if (button != null && !button.interactable)
            line += " (locked)";
        screen.AppendLine(line);

        // A child inactive in itself is skipped with its whole subtree.
        for (var i = 0; i < node.childCount; i++)
            if (node.GetChild(i).gameObject.activeSelf)
                ShowNode(node.GetChild(i), depth + 1, screen);
    }
}
