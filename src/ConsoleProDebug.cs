using System;
using UnityEngine;

public static class ConsoleProDebug
{
    #region Console clearing..

    public static void Clear() {
    }

    #endregion Console clearing..


    #region Log message filtering..

    //! Will apply the filter with the given name to the given message.
    public static void LogToFilter(string inLog, string inFilterName) {
        // The JSON suffix on a second line carries the filter command, so inFilterName should not
        // contain quotes.
        Debug.Log(inLog + "\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"" + inFilterName + "\"}");
    }

    #endregion Log message filtering..


    #region Item watching..

    //! Puts a watched value in the live watch window, overwriting/poplulating it with the given string value.
    public static void Watch(string inName, string inValue) {
        // The message shows the value, while the suffix names the watch slot it overwrites.
        Debug.Log(inName + " : " + inValue + "\nCPAPI:{\"cmd\":\"Watch\" \"name\":\"" + inName + "\"}");
    }

    #endregion Item watching..
} // End of ConsoleProDebug class.
