// The start: the host's part that Unity plays on a phone. It registers the scene builders, loads the
// Title scene and runs frames, with the player's input read from standard input:
// drag X1 Y1 X2 Y2 | click NAME | wait SECONDS | quit. After each it prints the visible texts and the log.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ballshooter"));
        Print();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Func<int, float> number = i => float.Parse(w[i], CultureInfo.InvariantCulture);
            Console.WriteLine("> " + line);
            if (w.Length == 5 && w[0] == "drag") Drag(number(1), number(2), number(3), number(4));
            else if (w.Length == 2 && w[0] == "click") Click(w[1]);
            else if (w.Length == 2 && w[0] == "wait") Wait(number(1));
            else Console.WriteLine("commands: drag X1 Y1 X2 Y2 | click NAME | wait SECONDS | quit");
            Print();
        }
        Engine.Quit();
    }

    public static void Start(string dataPath)
    {
        Application.persistentDataPath = dataPath;
        Engine.scenes["Scenes/Title"] = Scenes.Title;
        Engine.scenes["Scenes/Play"] = Scenes.Play;
        Engine.scenes["Scenes/GameOver"] = Scenes.GameOver;
        SceneManager.LoadScene("Scenes/Title");
        Engine.Frame();
    }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Engine.FrameTime); ++i) Engine.Frame();
    }

    // Press, move in ten frames, release: screen pixels, y up.
    public static void Drag(float x1, float y1, float x2, float y2)
    {
        for (int i = 0; i <= 10; ++i)
        {
            Input.SetMouse(true, new Vector3(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10));
            Engine.Frame();
        }
        Input.SetMouse(false, new Vector3(x2, y2));
        Engine.Frame();
    }

    public static void Click(string name)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);
        if (button == null) Console.WriteLine("no button " + name);
        else button.onClick.Invoke();
        Engine.Frame();
    }

    public static void Print()
    {
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0}, {2:0}): {3}", t.gameObject.name, t.transform.position.x, t.transform.position.y, t.text.Replace("\n", " ")));
        }
        foreach (string line in Debug.log) Console.WriteLine("log: " + line);
        Debug.log.Clear();
    }
}
