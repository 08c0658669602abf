using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the title screen from its entrance through the loading screen to level selection.
/// </summary>
public class TitleTests : World
{
    [Fact]
    public void StartButtonPlaysItsClickThenLoadsLevelSelectionThroughTheLoadingScreen()
    {
        GameObject anim = null;
        Transform cloud = null;
        Button start = null;
        GamePlayer player = null;
        Host.AddScene("游戏入口", () =>
        {
            var entrance = Add<GameEntrance>("游戏入口");
            start = Add<Button>("开始按钮", entrance.transform);
            Add<UnityArmatureComponent>("DB", start.transform);
            cloud = Obj("云1").transform;
            anim = Obj("Anim");
            Set(entrance, "_startBtn", start);
            Set(entrance, "_clouds", new[] { cloud, Obj("云2").transform });
            Set(entrance, "Anim", anim);
            player = Add<GamePlayer>("小人");
            Add<UnityArmatureComponent>("DB", player.transform);
        });
        Host.AddScene("SceneLoading", () =>
            Set(Add<SceneLoadingCtrl>("SceneLoading"), "_bone", Add<UnityArmatureComponent>("Loading")));
        Host.AddScene("关卡选择", () => { });

        SceneManager.LoadScene("游戏入口");
        Host.Run(1);
        Assert.Contains("[audio] BGM3", Log.ToString());
        Assert.True(anim.activeSelf);
        Assert.NotEqual(0, cloud.rotation.eulerAngles.z);
        Assert.InRange(player.transform.position.x, 400, 600);

        // Clicking the walker stops it for a while. About 8 seconds later it has turned round
        // (negative x scale) and is walking back.
        Host.Click(player.gameObject);
        Host.Run(0.5f);
        float stopped = player.transform.position.x;
        Host.Run(0.4f);
        Assert.Equal(stopped, player.transform.position.x);
        Host.Run(7);
        Assert.True(player.transform.localScale.x < 0 && player.transform.position.x < 3400);

        Host.Click(start.gameObject);
        // The second click is ignored: the start sound is logged once and only one scene change
        // follows.
        Host.Click(start.gameObject);
        Host.Run(6);
        string log = Log.ToString();
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, @"\[audio\] Start"));
        Assert.True(log.IndexOf("[scene] SceneLoading") < log.IndexOf("[scene] 关卡选择"));

        // On a second visit to the title, Anim is switched off.
        SceneManager.LoadScene("游戏入口");
        Host.Run(0.1f);
        Assert.False(anim.activeSelf);
    }
}
