/*
 * Holds the name of the scene that GameManager loads to run a scenario.
 */
using UnityEngine;

public class GameSettings
{
    [HideInInspector]
    public const string GameSceneName = "Kioku";
}
