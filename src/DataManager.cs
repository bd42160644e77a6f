/*
 * Static values shared across scenes without an instance; DeadEnd reads ChapterNumber to choose
 * its progress and hint entries.
 */
using UnityEngine;

public class DataManager
{
    [HideInInspector]
    public static int ChapterNumber = 1;
    [HideInInspector]
    public static CallScenario.Mode CallMode;
    [HideInInspector]
    public static string CallLabel;
    [HideInInspector]
    public static bool IsTutorialButton;
    [HideInInspector]
    public static bool NoDeadend;
    [HideInInspector]
    public static bool IsChecked;
}
