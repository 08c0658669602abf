/*
 * Covers the mini pipe game and the penguin-shelter game. PipeScene and PenguinScene register
 * scene builders with the host, and these build the camera, canvas, UI fields, levels and manager
 * on each load and store what the facts assert on in the fields. The facts load a scene, tap, drag
 * and click, then check saved level indices, texts, active flags and the log. The tips-bar and
 * tutorial facts build only those parts in place.
 */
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

    /// <summary>
    /// Places the object at a world position, tags it and gives it a w by h box collider, which is
    /// a trigger unless told otherwise.
    /// </summary>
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

    /// <summary>
    /// Camera.main finds the camera through the MainCamera tag; at z = -10 it faces the origin.
    /// </summary>
    static void Cam()
    {
        Obj("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        Camera.main.transform.position = new Vector3(0, 0, -10);
    }

    /// <summary>
    /// A kinematic body ignores gravity and moves only when it is set.
    /// </summary>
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
        // The mouths are placed in world space at x ± 1 before the turn, so they swing around the
        // pipe. At 90° they stand at (x, -1) and (x, -3).
        p.transform.rotation = Quaternion.Euler(0, 0, z);
    }

    void PipeScene()
    {
        // Each load runs the builder again, so _levels, _clock and the other fields always refer
        // to the latest load.
        Host.AddScene("SceneLoading", () =>
            Set(Add<SceneLoadingCtrl>("SceneLoading"), "_bone", Add<UnityArmatureComponent>("Loading")));
        Host.AddScene("关卡选择", () => { });
        Host.AddScene("水管工人小游戏", () =>
        {
            Cam();
            var c = Obj("Canvas", null, typeof(GraphicRaycaster), typeof(UIObjectMask)).transform;
            var ui = c.gameObject.AddComponent<MiniWaterPipeUI>();
            var bar = Obj("按钮栏", c).transform;
            _clock = Add<Text>("时间", c);
            _clicks = Add<Text>("次数", c);
            _again = Obj("再来一次", c);
            // The again panel starts at y = 1500; the time-out fact expects it at 100 once the
            // panel shows.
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
        // A saved 8 opens level index 8. One tap counts one click, solves it and saves 9. Solving
        // index 9, the last of the ten, resets the save to 0 and goes through the loading scene to
        // level selection.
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
    public void ClockShowsALeadingZeroBelowTenSecondsAndTimeOutShowsTheAgainPanelOnceWhoseExitLeaves()
    {
        PipeScene();
        SceneManager.LoadScene("水管工人小游戏");
        Host.Run(21);
        // After 21 s the clock shows 09 with two decimals, with its leading zero. By 32 s it reads
        // 0.0, the again panel has come down to 100, and the alarm has sounded only once.
        Assert.Matches(@"^09\.\d\d$", _clock.text);
        Assert.Equal(1500, _again.transform.localPosition.y);
        Host.Run(11);
        Assert.Equal("0.0", _clock.text);
        Assert.Equal(100, _again.transform.localPosition.y, 2);
        Assert.Single(Regex.Matches(Log.ToString(), "警报短"));
        Host.Click(GameObject.Find("退出"));
        Host.Run(5);
        Assert.Contains("[scene] 关卡选择", Log.ToString());
    }

    [Fact]
    public void ShapesPlacedOverThePenguinShelterItFromTheSunlightAndTheNextButtonOpensTheNextLevel()
    {
        // A save of 1 opens level index 1, with its first shape shown and the second hidden.
        PlayerPrefs.SetInt("PFLevelIndex", 1);
        PenguinScene();
        GameObject first = Shape(1, 0), second = Shape(1, 1);
        Assert.True(first.activeSelf && !second.activeSelf);
        // At (0, -3) the 4 by .5 shape overlaps the 2 by 1 penguin box and stays kinematic. Moved
        // from there to the origin, it turns dynamic, the second shape appears, and the sunlight
        // button stays hidden.
        Place(new Vector3(0, -3));
        Assert.Equal(RigidbodyType2D.Kinematic, first.GetComponent<Rigidbody2D>().bodyType);
        Place(Vector3.zero, -3);
        Assert.Equal(RigidbodyType2D.Dynamic, first.GetComponent<Rigidbody2D>().bodyType);
        Assert.True(second.activeSelf && !_pf.SunlightBtn.gameObject.activeSelf);
        Host.Run(8.5f); // the first shape came 10 s ago, but it is down: no tip hand for it
        Place(new Vector3(6, 0));
        Assert.DoesNotContain("播放提示手", Log.ToString());
        Host.Click(_pf.SunlightBtn.gameObject);
        Host.Run(9);
        Assert.True(_win.activeSelf && !_fail.activeSelf);
        // The sunlight finds the penguin sheltered: win shows, and index 2 is saved. The next
        // button saves 2 under PFLevelBtn2 and reloads the scene on level index 2.
        Assert.Equal(2, PlayerPrefs.GetInt("PFLevelIndex"));

        Host.Click(_pf._nextBtn.gameObject);
        Host.Run(.1f);
        Assert.Equal(2, PlayerPrefs.GetInt("PFLevelBtn2"));
        Assert.Equal(2, Regex.Matches(Log.ToString(), @"\[scene\] 保护企鹅").Count);
        Assert.True(_levels[2].activeSelf);
    }

    [Fact]
    public void SunlightOnAnUnshelteredPenguinFailsAndAgainReloadsCountingTheFailure()
    {
        PenguinScene();
        // Shapes at x = ±6 leave the penguin open. The sunlight fails it with the death sound, and
        // the again button reloads the scene and counts one failure.
        Place(new Vector3(6, 0));
        Place(new Vector3(-6, 0));
        Host.Click(_pf.SunlightBtn.gameObject);
        Host.Run(9);
        Assert.True(_fail.activeSelf && !_win.activeSelf);
        Assert.Contains("[audio] 企鹅死", Log.ToString());
        Host.Click(_pf._againBtns[0].gameObject);
        Host.Run(.1f);
        Assert.Equal(1, PFMgr.FailCount);
        Assert.Equal(2, Regex.Matches(Log.ToString(), @"\[scene\] 保护企鹅").Count);
    }

    [Fact]
    public void TipsBarCountsRepeatedTypesAndWidensPerDistinctType()
    {
        var tips = Tips(null, "箱子", "木板", "炸弹");
        Set(Add<PFUI>("Canvas"), "_tipsUI", tips).SetTipsType(new[] { "箱子", "箱子", "木板", "木板", "木板" });
        string Count(string type) => tips.Find(type).GetComponentInChildren<Text>()?.text;
        // Two boxes and three planks show counts 2 and 3. The unused bomb keeps its count text
        // inactive, which GetComponentInChildren skips by default, so the result is null. Two
        // distinct types give a bar of 450 by 212.
        Assert.Equal(("2", "3", null), (Count("箱子"), Count("木板"), Count("炸弹")));
        Assert.Equal(new Vector2(450, 212), ((RectTransform)tips).sizeDelta);
    }

    [Fact]
    public void TheLevelNineTutorialShowsItsLastPageBeforeItCloses()
    {
        Add<VoiceManager>("VoiceManager");
        // At level 9 the seven-page tutorial shows its last page, index 6, on the first tap, and
        // closes on the second.
        PlayerPrefs.SetInt("PFLevelIndex", 9);
        var tutorial = Add<PFTipsUI>("教程");
        for (int i = 0; i < 7; i++) Obj("页" + i, tutorial.transform).SetActive(false);
        Set(tutorial, "_tips", Obj("手").transform);
        Set(tutorial, "_playerTips", Obj("玩家提示"));
        Host.Frame();
        Tap(Vector3.zero);
        Assert.True(tutorial.transform.GetChild(6).gameObject.activeSelf);
        Tap(Vector3.zero);
        Assert.False(tutorial.gameObject.activeSelf);
    }

    static Transform Tips(Transform c, params string[] types)
    {
        // One image per type, named after it, each holding an inactive count text that starts at
        // 0.
        var tips = Add<Image>("提示栏", c).transform;
        foreach (string t in types)
        {
            var n = Add<Text>("数", Add<Image>(t, tips).transform);
            n.text = "0";
            n.gameObject.SetActive(false);
        }
        return tips;
    }

    void PenguinScene()
    {
        // Registers, loads and runs the penguin scene for 3.5 s so the level and its first shape
        // are up. _pf, _win, _fail and _levels are set again on every load, so after the next or
        // again button they refer to the reloaded scene.
        Host.AddScene("保护企鹅", () =>
        {
            Cam();
            var c = Obj("Canvas").transform;
            var ui = _pf = c.gameObject.AddComponent<PFUI>();
            Button B(string n, Transform p = null) => Add<Button>(n, p ?? c);
            _win = Obj("胜利", c);
            _fail = Obj("失败", c);
            var next = Obj("新形状", c).transform;
            Obj("箱子", next).SetActive(false);
            B("关闭", next);
            var help = Add<Image>("求助", c);
            help.gameObject.AddComponent<Button>();
            var helpUI = Obj("求助页", c);
            Add<Image>("图", helpUI.transform).gameObject.AddComponent<Button>();
            foreach (var (f, v) in new (string, object)[] {
                ("_againBtns", new[] { B("再来", _fail.transform) }), ("_nextBtn", B("下一关", _win.transform)), ("_exitBtns", new[] { B("退出") }),
                ("_menuBtn", B("菜单")), ("_levelBtns", B("关卡").transform), ("_levelUI", new[] { Add<Text>("关数", c) }),
                ("_levelTipsUI", new[] { Add<Image>("过场", c).transform, Obj("过场字", c).transform }), ("SunlightBtn", B("阳光")),
                ("_tipsUI", Tips(c, "箱子")), ("_nextShapeUI", next), ("_seekHelpBtn", help.transform), ("_seekHelpUI", helpUI),
                ("_seekHelpPres", new Sprite[3]), ("_PFtipsUI", Obj("教程")), ("_timeUI", Add<Text>("时间", c)) })
                Set(ui, f, v);
            var mask = Obj("遮罩");
            // Win, fail, mask, sunlight button and tutorial all start hidden.
            foreach (var go in new[] { _win, _fail, mask, ui.SunlightBtn.gameObject, (GameObject)Get(ui, "_PFtipsUI") }) go.SetActive(false);
            var prefabs = Obj("预制").transform;
            prefabs.gameObject.SetActive(false);
            var sun = Box("阳光粒子", prefabs, 0, 6, 1, .5f, false);
            sun.AddComponent<Rigidbody2D>();
            // Each of the three levels has a penguin box at (0, -3) and two hidden 4 by .5 shapes
            // at (0, 3). The sunlight prefab is a dynamic 1 by .5 box at (0, 6) under an inactive
            // parent.
            _levels = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                var l = _levels[i] = Obj("关卡" + i);
                var penguin = Box("企鹅", l.transform, 0, -3, 2, 1, false);
                Set(penguin.AddComponent<PFPenguinCtrl>(), "_teXiao", Obj("光", prefabs));
                Add<UnityArmatureComponent>("DB", penguin.transform);
                for (int k = 0; k < 2; k++)
                {
                    var shape = Body(Box("箱子", l.transform, 0, 3, 4, .5f));
                    shape.AddComponent<PFPlayAudio>().AudioName = "箱子";
                    shape.AddComponent<PFShapeCtrl>();
                    Obj("Point1", shape.transform);
                    Obj("Point2", shape.transform);
                    Obj("阻挡", Add<SpriteRenderer>("图片", shape.transform).transform).SetActive(false);
                    shape.SetActive(false);
                }
                l.SetActive(false);
            }
            var m = Add<PFMgr>("PFMgr");
            foreach (var (f, v) in new (string, object)[] {
                ("_levels", _levels), ("_sunlightPre", sun), ("_mask", mask), ("_failUI", _fail), ("_winUI", _win) })
                Set(m, f, v);
            Obj("提示手", null, typeof(SpriteRenderer), typeof(CMTipHand));
        });
        SceneManager.LoadScene("保护企鹅");
        Host.Run(3.5f);
    }

    // Drags the shape in play (from where it appears) and double-clicks there.
    static void Place(Vector3 at, float fromY = 3)
    {
        Pull(new Vector3(0, fromY), at);
        Host.Run(.5f);
        // Two taps right after the drag and its .5 s wait make the double click.
        Tap(at);
        Tap(at);
    }

    /// <summary>
    /// A level's child 0 is the penguin, so shape k is child k + 1.
    /// </summary>
    GameObject Shape(int level, int k) => _levels[level].transform.GetChild(k + 1).gameObject;
}
