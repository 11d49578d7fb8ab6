/*
 * Defines two states, Normal and Kicked, for tagging an obstacle's condition.
 */
using UnityEngine;

public enum ObstacleStatus
{
    Normal,
    Kicked
}
