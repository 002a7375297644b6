// The start: does the host's part and no more. It builds the main scene's objects, runs the engine
// stand-in's frame loop and reads the player's input from standard input, one command a line:
// frames N, tap, hold N, back, click NAME, quit. With --server it starts the game-server stand-in.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // --server: the game-server stand-in answers on this machine instead of the game's own hosts.
        if (args.Contains("--server"))
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
            // Other starts reach the same server through GAME_SERVER set to this address.
            Console.WriteLine("Game server: " + GameServer.Current.BaseAddress);
        }
        MainScene.Load();
        ReadCommands(Console.In);
        return 0;
    }

    // The commands until `quit`, the end of input or Application.Quit; then, as Unity before it
    // quits, the scene's components hear OnApplicationQuit.
    public static void ReadCommands(System.IO.TextReader input)
    {
        string line;
        while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (!Run(words[0], words.Length > 1 ? words[1].Trim() : ""))
                break;
            Console.WriteLine("> " + line.Trim() + " | active: " + string.Join(", ", MainScene.ActiveScreens()));
        }
        EngineLoop.SendToAll("OnApplicationQuit");
    }

    static bool Run(string command, string argument)
    {
        switch (command)
        {
            case "frames":
                EngineLoop.Frames(int.Parse(argument));
                return true;
            case "tap":
                Hold(1);
                return true;
            case "hold":
                Hold(int.Parse(argument));
                return true;
            case "back":
                Input.HostKeyDown(KeyCode.Escape);
                EngineLoop.Frame();
                return true;
            case "click":
                // As in Unity, a button that is not interactable takes no tap.
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == argument && b.isActiveAndEnabled && b.interactable);
                // With no such button, the tap goes to the object of that name with a collider, which
                // hears OnMouseDown and OnMouseUp as Unity sends them to the collider under the pointer.
                Collider2D touched = button != null ? null : UnityEngine.Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.name == argument && c.isActiveAndEnabled);
                if (button == null && touched == null)
                    Console.WriteLine("no active button or collider named " + argument);
                else
                {
                    try
                    {
                        if (button != null)
                            button.onClick.Invoke();
                        else
                        {
                            touched.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                            touched.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                EngineLoop.Frame();
                return true;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + command);
                return true;
        }
    }

    static void Hold(int frames)
    {
        Input.HostPointer(true);
        EngineLoop.Frames(frames);
        Input.HostPointer(false);
        EngineLoop.Frame();
    }
}
