// Stand-in for the game Valheim's utilities: Utils (save folder, FindChild), FileHelpers, ZLog, SyncedList, GetStableHashCode.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class Utils
{
    /// <summary>
    /// The default lies under the temp folder, unlike the game, which keeps its saves under Unity's
    /// persistent data path.
    /// </summary>
    private static string s_saveDataPath = Path.Combine(Path.GetTempPath(), "IronGate", "Valheim");

    // As the game's -savedir option: where the worlds, characters and server lists are kept.
    public static void SetSaveDataPath(string path)
    {
        s_saveDataPath = path;
    }

    public static string GetSaveDataPath()
    {
        Directory.CreateDirectory(s_saveDataPath);
        return s_saveDataPath;
    }

    public static string GetSaveDataPath(FileHelpers.FileSource fileSource)
    {
        return GetSaveDataPath();
    }

    // The first transform of that name under the parent, searched depth first.
    public static Transform FindChild(Transform aParent, string aName)
    {
        for (int i = 0; i < aParent.childCount; i++)
        {
            Transform child = aParent.GetChild(i);
            if (child.gameObject.name == aName)
            {
                return child;
            }
            Transform found = FindChild(child, aName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}

public partial class FileHelpers
{
    public enum FileSource
    {
        Local
    }
}

public static partial class StringExtensionMethods
{
    // A hash that is the same on every run and machine (string.GetHashCode is not).
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            int hash = 5381;
            foreach (char c in str)
            {
                hash = (hash << 5) + hash ^ c;
            }
            return hash;
        }
    }
}

public partial class ZLog
{
    public static void Log(object o)
    {
        Debug.Log(DateTime.Now + ": " + o);
    }

    public static void LogWarning(object o)
    {
        Debug.LogWarning(DateTime.Now + ": " + o);
    }

    public static void LogError(object o)
    {
        Debug.LogError(DateTime.Now + ": " + o);
    }
}

// A list of names kept in a text file, one a line, under a comment line.
public partial class SyncedList
{
    private readonly string m_path;
    private readonly string m_comment;
    private readonly List<string> m_list = new List<string>();

    public SyncedList(string path, string defaultFileComment)
    {
        m_path = path;
        m_comment = "// " + defaultFileComment;
        if (!File.Exists(path))
        {
            Save();
            return;
        }
        foreach (string line in File.ReadAllLines(path))
        {
            if (line.StartsWith("//"))
            {
                m_comment = m_list.Count == 0 ? line : m_comment;
            }
            else if (line.Trim().Length > 0)
            {
                m_list.Add(line.Trim());
            }
        }
    }

    public int Count()
    {
        return m_list.Count;
    }

    public bool Contains(string s)
    {
        return m_list.Contains(s);
    }

    public void Add(string s)
    {
        if (!m_list.Contains(s))
        {
            m_list.Add(s);
            Save();
        }
    }

    public void Remove(string s)
    {
        if (m_list.Remove(s))
        {
            Save();
        }
    }

    private void Save()
    {
        var lines = new List<string> { m_comment };
        lines.AddRange(m_list);
        File.WriteAllLines(m_path, lines);
    }
}
