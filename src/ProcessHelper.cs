/*
 * Builds a command-line string by wrapping each argument in quotes and escaping embedded quotes
 * and trailing backslashes. Each argument is followed by a space, and the result is logged.
 */
using System;
using System.Text.RegularExpressions;
using Debug = UnityEngine.Debug;

public static class ProcessHelper
{
    /// <summary>
    /// Return a string of escaped arguments.
    /// </summary>
    public static string EscapeArgs(params string[] args)
    {
        string cmdLine = string.Empty;

        foreach (string arg in args)
        {
            // The backslashes before each quote are doubled and the quote is escaped, so say "hi"
            // becomes say \"hi\".
            string fixedArg = Regex.Replace(arg, @"(\\*)" + "\"", @"$1$1\" + "\"");
            // Trailing backslashes are doubled so they cannot escape the closing quote; dir\
            // becomes "dir\\".
            fixedArg = "\"" + Regex.Replace(fixedArg, @"(\\+)$", @"$1$1") + "\"";
            cmdLine += fixedArg + " ";
        }

        Debug.Log("full arguments are: " + cmdLine);

        return cmdLine;
    }
}
