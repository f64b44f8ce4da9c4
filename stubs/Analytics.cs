// Stand-in for the analytics library the game reports to: it records the events it is sent.
using System.Collections.Generic;

public static class Analytics
{
    public static readonly List<string> Events = new List<string>();

    public static void LogEvent(string name)
    {
        Events.Add(name);
    }
}
