/*
 * Per-team settings; speed sets tower growth interval and unit speed divided by ten.
 */
using UnityEngine;
public class Team
{
    public int teamID;
    public string teamName;
    public Color teamColor;

    public float strength = 1;
    public float health = 1;
    public float speed = 1;

    public float aggressiveness = 0.2f;

    public bool active = true;
}
