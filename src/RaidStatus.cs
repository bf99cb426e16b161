/*
 * Possible states of a raid option, from missing mates or points to ready or selectable.
 */
using UnityEngine;

public enum RaidStatus
{
    NOT_ENOUGHT_MATES, // need to select mates
    COOLDOWN, // disable button untill cd is passed
    NOT_ENOUGHT_POINTS, // need to have enough points
    RAID_READY, // raid button active
    NOT_CURRENT_RAID, // any other raid
    RAID_SELECTABLE   // can chose for raid 
}
