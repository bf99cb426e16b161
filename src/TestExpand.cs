/*
 * Logs whether text holds only ASCII letters or underscores; empty text matches.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class TestExpand : MonoBehaviour {

    public void Check (string txt) {
        Debug.Log (Regex.IsMatch (txt, @"^[a-zA-Z_]*$"));
    }
}
