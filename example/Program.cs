// The start: boots the scene and reads commands from standard input, one a line:
// wait S | screen | click PATH | tiles | tap X Y | key escape | pause | resume | open VIEW | quit
using System;
using System.Globalization;
using System.Text;
using FairyGUI;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // The scene is built through GameScene.Build, and one frame is run before any command is
        // read.
        EngineHost.Boot(GameScene.Build);
        EngineHost.Frames(1);
        string line;
        // The loop stops at the end of input (ReadLine gives null), on the quit command, or once
        // EngineHost reports that the game asked to quit.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Because empty entries are removed, repeated spaces do not matter, and a blank line
            // gives no words and is skipped.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            // An exception from a command is printed, and the loop goes on with the next line.
            // Examples are a missing argument, which throws IndexOutOfRange, and a number that
            // does not parse.
            try
            {
                if (!Run(words))
                    break;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            // Output is flushed after every command, so each answer is written out before the next
            // line is read.
            Console.Out.Flush();
        }
    }

    static float Number(string word)
    {
        // The invariant culture makes "0.5" parse the same way under any machine locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Only quit returns false, which ends the loop in Main. Every other command returns true after
    /// saying whether the game has quit.
    /// </summary>
    static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                EngineHost.Run(Number(words[1]));
                Console.WriteLine("windows: " + OpenWindows());
                break;
            case "screen":
                Console.Write(Screen());
                break;
            case "click":
                // Find also requires the object to be visible and touchable, so a hidden object
                // gives the same answer as a missing one.
                GObject target = Find(words[1]);
                if (target == null)
                {
                    Console.WriteLine("no visible, touchable " + words[1]);
                    break;
                }
                target.FireClick();
                EngineHost.Frames(1);
                Console.WriteLine("clicked " + words[1] + "; windows: " + OpenWindows());
                break;
            case "tiles":
                // Each tile prints its position with at most two decimals, for example "1.5 -2
                // type 3 grey".
                foreach (TileButton tile in UnityEngine.Object.FindObjectsOfType<TileButton>())
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:0.##} {1:0.##} type {2}{3}",
                        tile.transform.position.x, tile.transform.position.y, tile.type, tile.isGray ? " grey" : ""));
                break;
            case "tap":
                bool hit = EngineHost.Tap(new Vector2(Number(words[1]), Number(words[2])));
                EngineHost.Frames(1);
                Console.WriteLine(hit ? "tapped" : "nothing there");
                break;
            case "key":
                // The word after key is not read, so any key command presses Escape.
                EngineHost.PressKey(KeyCode.Escape);
                EngineHost.Frames(1);
                Console.WriteLine("windows: " + OpenWindows());
                break;
            case "pause":
                EngineHost.Pause();
                break;
            case "resume":
                EngineHost.Resume();
                EngineHost.Frames(1);
                Console.WriteLine("windows: " + OpenWindows());
                break;
            case "open":
                // UiManager makes the view of that class name on first use and reuses it
                // afterwards.
                Util.Singleton<FUIFramework.UiManager>.Instance.ShowWind(words[1]);
                EngineHost.Frames(1);
                Console.WriteLine("opened " + words[1] + "; windows: " + OpenWindows());
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("commands: wait S, screen, click PATH, tiles, tap X Y, key escape, pause, resume, open VIEW, quit");
                break;
        }
        if (EngineHost.QuitRequested)
            Console.WriteLine("the game quit");
        return true;
    }

    static string OpenWindows()
    {
        return string.Join(", ", GRoot.inst.Windows.ConvertAll(w => w.name));
    }

    /// <summary>The object at PATH (names, or item indexes, split by '/') in the topmost window holding one, if it is visible and touchable there; else null.</summary>
    public static GObject Find(string path)
    {
        // Windows are tried in the order GRoot.inst.Windows holds them. The first one whose pane
        // resolves the path decides the answer, even when that object turns out not to be
        // touchable.
        foreach (Window window in GRoot.inst.Windows)
        {
            GObject obj = window.contentPane;
            foreach (string part in path.Split('/'))
            {
                GComponent com = obj as GComponent;
                int index;
                // A numeric part picks a child by index, and any other part picks a child by name.
                // Once obj is null or not a component, later parts leave it null. For example,
                // "0/ok" takes child 0 of the pane, then that child's child named ok.
                obj = com == null ? null : int.TryParse(part, out index)
                    ? (index < com.numChildren ? com.GetChildAt(index) : null) : com.GetChild(part);
            }
            if (obj == null)
                continue;
            // The object counts only if it is shown and it and every ancestor up to the root are
            // touchable.
            bool touchable = obj.shown;
            for (GObject o = obj; touchable && o != null; o = o.parent)
                touchable = o.touchable;
            return touchable ? obj : null;
        }
        return null;
    }

    /// <summary>The open windows and tips, top first, with their visible objects, texts, states and controller pages.</summary>
    public static string Screen()
    {
        StringBuilder text = new StringBuilder();
        // The loop walks backwards, so the child drawn last (the topmost) is listed first.
        for (int i = GRoot.inst.numChildren - 1; i >= 0; i--)
        {
            GObject top = GRoot.inst.GetChildAt(i);
            text.AppendLine("== " + top.name);
            // A window is described through its content pane. A plain object gets only its header
            // line.
            if (top is Window)
                Describe(((Window)top).contentPane, 1, text);
            else if (top is GComponent)
                Describe((GComponent)top, 1, text);
        }
        return text.ToString();
    }

    static void Describe(GComponent com, int depth, StringBuilder text)
    {
        foreach (Controller ctrl in com.Controllers)
            text.Append(' ', depth * 2).AppendLine("[" + ctrl.name + " = " + ctrl.selectedIndex + "]");
        for (int i = 0; i < com.numChildren; i++)
        {
            GObject obj = com.GetChildAt(i);
            // A hidden child is skipped together with its whole subtree.
            if (!obj.internalVisible)
                continue;
            // An unnamed child is printed by its index, which is the same form Find accepts as a
            // path part.
            text.Append(' ', depth * 2).Append(obj.name == "" ? i.ToString() : obj.name);
            if (!string.IsNullOrEmpty(obj.text))
                text.Append(" \"").Append(obj.text).Append('"');
            if (!obj.touchable)
                text.Append(" untouchable");
            if (obj.grayed)
                text.Append(" grayed");
            text.AppendLine();
            if (obj is GComponent)
                Describe((GComponent)obj, depth + 1, text);
        }
    }
}
