/*
 * Outcomes of a rush encounter: win, loss, revenge, or defended.
 */
using UnityEngine;

public enum RushState
{
    WIN,
    LOOSE,
    REVENGE,
    DEFENDED
}
