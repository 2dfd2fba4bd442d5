/*
 * Colours for the user and the rival, plus the main text for a round badge.
 */
using UnityEngine;

internal struct PlayerRoundBadgeStyle {
    public Color userColor;
    public Color rivalColor;
    public string mainText;
}
