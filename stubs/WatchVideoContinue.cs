// Stand-in for the rewarded-video gate (an ad service): no video can be shown here, so it says so
// and never rewards. Not the service's code.
using UnityEngine;

public class WatchVideoContinue
{
    public static readonly WatchVideoContinue Instance = new WatchVideoContinue();

    /// <summary>Would offer a video whose reward continues the game; here it never rewards.</summary>
    public void SetContinueUI(int type, bool show)
    {
        Debug.Log("[video] no rewarded video can be shown here");
    }
}
