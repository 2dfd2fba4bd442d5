using System.IO;
using UnityEngine;

/// <summary>
/// The game's log: every line goes to the console and, while a log file is open, to that file too.
/// </summary>
public static class LogGenerator
{
    private static StreamWriter file;

    public static void CreateLogFile(string fileName)
    {
        CloseLogFile();
        file = new StreamWriter(Path.Combine(Application.persistentDataPath, fileName));
    }

    public static void CloseLogFile()
    {
        if (file != null)
            file.Close();
        file = null;
    }

    public static void Log(string text)
    {
        Debug.Log(text);
        if (file != null)
        {
            file.WriteLine(text);
            file.Flush();
        }
    }
}
