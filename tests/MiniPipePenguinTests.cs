using System.Text.RegularExpressions;
using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MiniPipePenguinTests : World
{
    GameObject[] _levels;
    Text _clock, _clicks;
    GameObject _again, _win, _fail;
    PFUI _pf;

    static GameObject Box(string name, Transform parent, float x, float y, float w, float h, bool trigger = true, string tag = "Untagged")
    {
        var go = Obj(name, parent);
        go.tag = tag;
        go.transform.position = new Vector3(x, y);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return go;
    }

    static void Cam()
    {
        Obj("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        Camera.main.transform.position = new Vector3(0, 0, -10);
    }

    static GameObject Body(GameObject go)
    {
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        return go;
    }

    // A straight pipe at (x, -2) turned by z, its mouths one unit either side.
    static void Pipe(string name, Transform level, float x, float z, string tag = "Untagged")
    {
        var p = Body(Box(name, level, x, -2, .5f, .5f, true, tag));
        p.AddComponent<MiniWaterPipe>();
        Obj("发光", p.transform, typeof(SpriteRenderer));
        foreach (int s in new[] { -1, 1 }) Box("口", p.transform, x + s, -2, .5f, .5f, true, "水管口");
        p.transform.rotation = Quaternion.Euler(0, 0, z);
    }

    void PipeScene()
    {
        Host.AddScene("水管工人小游戏", () =>
        {
            Cam();
            var c = Obj("Canvas", null, typeof(GraphicRaycaster), typeof(UIObjectMask)).transform;
            var ui = c.gameObject.AddComponent<MiniWaterPipeUI>();
            var bar = Obj("按钮栏", c).transform;
            _clock = Add<Text>("时间", c);
            _clicks = Add<Text>("次数", c);
            _again = Obj("再来一次", c);
            _again.transform.localPosition = new Vector3(0, 1500);
            foreach (var (f, v) in new (string, object)[] {
                ("_playerDB", Add<UnityArmatureComponent>("人物", c)), ("_levelDB", Add<UnityArmatureComponent>("关卡", c)),
                ("_levelUI", new[] { Add<Text>("关数", c), Add<Text>("关字", c) }), ("_onClickUI", _clicks), ("_timeUI", _clock),
                ("_againBtn", Add<Button>("再来", bar)), ("_exitBtn", Add<Button>("退出", bar)), ("_againUI", _again),
                ("_isChinese", Add<Image>("结束", _again.transform)) })
                Set(ui, f, v);
            _levels = new GameObject[10];
            for (int i = 0; i < 10; i++)
            {
                var l = _levels[i] = Obj("关卡" + i);
                l.AddComponent<MiniWaterPipeLevel>();
                Box("出水", l.transform, -3, -2, 1, 1, true, "出水口");
                Pipe("A", l.transform, -2, 0);
                Pipe("B", l.transform, 0, 90);
                Pipe("I", l.transform, 2, 0, "进水口");
                l.SetActive(false);
            }
            var m = Add<MiniWaterPipeMgr>("Mgr");
            foreach (var (f, v) in new (string, object)[] {
                ("_levels", _levels), ("_startPipeDB", Add<UnityArmatureComponent>("出水管")), ("_endPipeDB", Add<UnityArmatureComponent>("进水管")),
                ("_mask", Obj("遮罩").transform), ("_uiMask", Obj("UI遮罩")), ("_teXiao", Obj("特效")) })
                Set(m, f, v);
            Obj("胜利特效", null, typeof(ParticleSystem));
        });
    }

    [Fact]
    public void TurningThePipeThatJoinsOutletToInletWinsAndSavesTheNextLevelAndTheTenthLeavesForLevelSelection()
    {
        PipeScene();
        Host.AddScene("SceneLoading", () =>
            Set(Add<SceneLoadingCtrl>("SceneLoading"), "_bone", Add<UnityArmatureComponent>("Loading")));
        Host.AddScene("关卡选择", () => { });
        PlayerPrefs.SetInt("MiniWaterPipeLevel", 8);
        SceneManager.LoadScene("水管工人小游戏");
        Host.Run(1);
        Assert.True(_levels[8].activeSelf);

        Tap(new Vector3(0, -2));
        Assert.Equal("1", _clicks.text);
        Host.Run(4);
        Assert.Equal(9, PlayerPrefs.GetInt("MiniWaterPipeLevel"));
        Assert.True(_levels[9].activeSelf && !_levels[8].activeSelf);

        Tap(new Vector3(0, -2));
        Host.Run(6);
        Assert.Equal(0, PlayerPrefs.GetInt("MiniWaterPipeLevel"));
        string log = Log.ToString();
        Assert.True(log.IndexOf("[scene] SceneLoading") > 0 && log.IndexOf("[scene] SceneLoading") < log.IndexOf("[scene] 关卡选择"));
    }

    [Fact]
    public void ClockShowsALeadingZeroBelowTenSecondsAndTimeOutShowsTheAgainPanelOnce()
    {
        PipeScene();
        SceneManager.LoadScene("水管工人小游戏");
        Host.Run(21);
        Assert.Matches(@"^09\.\d\d$", _clock.text);
        Assert.Equal(1500, _again.transform.localPosition.y);
        Host.Run(11);
        Assert.Equal("0.0", _clock.text);
        Assert.Equal(100, _again.transform.localPosition.y, 2);
        Assert.Single(Regex.Matches(Log.ToString(), "警报短"));
    }

    static Transform Tips(Transform c, params string[] types)
    {
        var tips = Add<Image>("提示栏", c).transform;
        foreach (string t in types)
        {
            var n = Add<Text>("数", Add<Image>(t, tips).transform);
            n.text = "0";
            n.gameObject.SetActive(false);
        }
        return tips;
    }
}
