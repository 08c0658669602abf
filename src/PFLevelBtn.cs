using UnityEngine;

/// <summary>
/// A button of the level menu: the level that it opens, counted from 1.
/// </summary>
public class PFLevelBtn : MonoBehaviour
{
    public int LevelIndex;
}
