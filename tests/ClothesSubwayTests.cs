/*
 * Plays the work-clothes, subway ride, ticket purchase and check-in gate scenes through their UI.
 * Each fact builds the named objects and private fields a scene reads, dispatches its start
 * message or lets Start run, then clicks, drags or holds while the host runs for set spans. The
 * constructor registers the loading scene with its armature and the scenes that the flow reaches,
 * so scene loads show up in the log. Ticket builds the shared ticket hall and fills the fields
 * that Pay, Iron and the ticket facts use.
 */
using System;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClothesSubwayTests : World
{
    /// <summary>
    /// Filled by Ticket and read by Pay, Iron and the ticket facts; the other facts leave them
    /// unset.
    /// </summary>
    Transform map, money, iron, sme;
    Image[] tokens;
    Text count;

    public ClothesSubwayTests()
    {
        Add<VoiceManager>("VoiceManager");
        Obj("CMTipHand", null, typeof(SpriteRenderer), typeof(CMTipHand));
        Host.AddScene("SceneLoading", () =>
            Set(Add<SceneLoadingCtrl>("SceneLoading"), "_bone", Add<UnityArmatureComponent>("Loading")));
        Host.AddScene("关卡选择", () => { });
        Host.AddScene("2买票", () => { });
        Host.AddScene("3检票", () => { });
    }

    /// <summary>
    /// Gives the last animation state played on the first armature found in go or its children, go
    /// itself included.
    /// </summary>
    string Anim(GameObject go) => go.GetComponentInChildren<UnityArmatureComponent>().animation.lastAnimationState.name;

    void AssertBackToLevels()
    {
        string log = Log.ToString();
        // IndexOf returns -1 when a scene is missing, so this fails if the loading scene was never
        // logged, if it came after level selection, or if level selection is missing (which makes
        // the upper bound -1).
        Assert.InRange(log.IndexOf("[scene] SceneLoading"), 0, log.IndexOf("[scene] 关卡选择"));
    }

    /// <summary>
    /// Builds three inactive riders, each with an armature child named DB. Their index order
    /// matches the order 蛋糕, 水管, 学校 that the ride fact looks up.
    /// </summary>
    static GameObject[] Players(Transform parent) => Enumerable.Range(0, 3).Select(i =>
    {
        var p = Obj("玩家" + i, parent);
        Add<UnityArmatureComponent>("DB", p.transform);
        p.SetActive(false);
        return p;
    }).ToArray();

    /// <summary>
    /// Names the button after the field it fills, so a click on it reaches the same object the
    /// component holds.
    /// </summary>
    static Button Btn(Component target, string field, Transform parent)
    {
        var b = Add<Button>(field, parent);
        Set(target, field, b);
        return b;
    }

    /// <summary>
    /// Builds a trigger box carrying component T and an armature child, placed at local (x, y); the
    /// note and the note slot are built this way.
    /// </summary>
    static T Trigger<T>(string name, Transform parent, float x, float y) where T : Component
    {
        var go = Obj(name, parent, typeof(BoxCollider2D), typeof(T));
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        go.transform.localPosition = new Vector3(x, y);
        Add<UnityArmatureComponent>("DB", go.transform);
        return go.GetComponent<T>();
    }

    [Fact]
    public void WorkClothesWinOnlyWhenAllThreeItemsFitThePickedJob()
    {
        var pre = Obj("预制体");
        pre.SetActive(false);
        var pc = Add<PlayerClothes>("鹿", pre.transform);
        Add<UnityArmatureComponent>("DB", pc.transform);
        Add<ParticleSystem>("特效", pc.transform);
        Set(pc, "_clothesDatas", new[] { new ClothesData { ClothesName = "衣", Cook = 1, Worker = 2 } });
        Set(pc, "_hatData", new[] { new HatData { HatName = "帽" }, new HatData { HatName = "帽2" } });
        Set(pc, "_handpiecesData", new[] { new HandpiecesData { HandpiecesName = "手" } });
        Add<ParticleSystem>("胜利特效");
        var wc = Add<WorkClothes>("工作服");
        var w = wc.transform;
        Set(wc, "_playerClothesPre", new[] { pc });
        Obj("玩家", w);
        var jobs = Obj("职业", w, typeof(Image)).transform;
        var job = new[] { "_cookBtn", "_workerBtn", "_teacherBtn" }.Select(f => Btn(wc, f, jobs)).ToArray();
        var box = Obj("对话框", w).transform;
        // Makes nine hints in three frames. Each i divisible by 3 creates a new frame and puts the
        // hint in it; the other values of i use box.GetChild(i / 3), so frames 0, 1 and 2 get
        // three hints each.
        for (int i = 0; i < 9; i++) Obj("提示", i % 3 == 0 ? Obj("框", box).transform : box.GetChild(i / 3));
        Set(wc, "_dialogueBox", box);
        Set(wc, "_tips", Obj("提示框", w));
        Set(wc, "_isChinese", new Image[0]);
        var ct = Add<ClothingType>("服装类型", w);
        var tabs = new[] { "_clothes", "_hat", "_handpieces" }.Select(f => Btn(ct, f, Obj(f, ct.transform).transform)).ToArray();
        Action<int>[] pick = { wc.SetClothesBtn, wc.SetHatBtn, wc.SetHandpiecesBtn };
        var wards = pick.Select(p =>
        {
            var t = Obj("衣柜", ct.transform);
            // type copies i so that each listener keeps its own index; capturing i itself would
            // give every button the loop's final value, 3.
            for (int i = 0; i < 3; i++) { int type = i; Add<Button>("" + i, t.transform).onClick.AddListener(() => p(type)); }
            t.SetActive(false);
            return t.transform;
        }).ToArray();
        Set(ct, "_wardrobe", wards);
        // Opens tab k, allows .6 s for its wardrobe to show, then clicks item type. Index k
        // follows the same clothes, hat, handpiece order in tabs, wards and pick.
        void Pick(int k, int type)
        {
            Host.Click(tabs[k].gameObject);
            Host.Run(0.6f);
            Host.Click(wards[k].GetChild(type).gameObject);
        }

        Host.Run(0.2f);
        MessageCenter.DispatchMessage("OnWorkClothes");
        Host.Run(1.1f);
        // After the start message, the job bar stands at y = -350 and the first job button at x =
        // 570.
        Assert.Equal(-350, jobs.localPosition.y, 1);
        Assert.Equal(570, job[0].transform.localPosition.x, 1);
        Host.Click(job[0].gameObject); // the cook
        Host.Run(0.5f);
        GameObject player = w.Find("玩家").GetChild(0).gameObject;
        var slot = player.GetComponentInChildren<UnityArmatureComponent>().armature.GetSlot("衣");

        Pick(0, 0);
        Assert.Equal("Happy1", Anim(player));
        Assert.Contains("[audio] 就是这个", Log.ToString());
        Pick(1, 0);
        Pick(0, 1);
        Assert.Equal("Shake", Anim(player));
        Assert.Equal(2, slot.displayIndex);
        Pick(2, 0);
        Assert.DoesNotContain("胜利", Log.ToString());
        Pick(0, 0);
        Assert.Equal(1, slot.displayIndex);
        Host.Run(4.2f);
        Assert.Equal(1, PlayerPrefs.GetInt("LevelSelection"));
        Host.Run(4);
        AssertBackToLevels();
    }

    [Fact]
    public void SubwayRidesARandomOccupationToTheTicketHall()
    {
        var s = Add<Subway>("地铁");
        var bg = Obj("背景", s.transform).transform;
        var players = Players(s.transform);
        Set(s, "_player", players);
        Set(s, "_isChinese", Add<Image>("字", s.transform));
        Host.Run(0.1f);
        MessageCenter.DispatchMessage("OnSubway");
        Host.Run(2);
        // Looks up the rider by the index of SubwayUI.OccupationName in the occupation list, so
        // the checks hold for whichever occupation was chosen. That rider walks while the
        // background moves left, and the ticket scene loads afterwards.
        var p = players[Array.IndexOf(new[] { "蛋糕", "水管", "学校" }, SubwayUI.OccupationName)];
        Assert.True(p.activeSelf);
        Assert.Equal("Walk", Anim(p));
        Assert.True(bg.localPosition.x < 0);
        Host.Run(5);
        Assert.Contains("[scene] 2买票", Log.ToString());
    }

    /// <summary>
    /// Builds the ticket hall for a given occupation. It holds a map of three destination buttons,
    /// a note-count tip, a note tagged Money that is wired to the iron, the note slot at (4, 0),
    /// and two counters with left and right token images each. That gives four tokens in order:
    /// counter one left and right, then counter two left and right. All tokens start disabled, and
    /// 2.5 s let the hall settle.
    /// </summary>
    void Ticket(string occupation)
    {
        SubwayUI.OccupationName = occupation;
        Add<ParticleSystem>("胜利特效");
        var ui = Add<SubwayUI>("买票");
        var u = ui.transform;
        Add<SubwayReflectLight>("反光", u);
        Set(ui, "_isChinese", Add<Image>("字", u));
        Set(ui, "_player", Players(u));
        Set(ui, "_mask", Add<Image>("遮罩", u));
        map = Obj("地图", Obj("地图框", u).transform).transform;
        foreach (var n in new[] { "蛋糕", "水管", "学校" })
            Obj(n, map, typeof(Button), typeof(LevelBtnItem)).GetComponent<LevelBtnItem>().SceneName = n;
        Set(ui, "_map", map);
        var tips = Obj("纸币提示", u);
        Add<Image>("遮罩", tips.transform);
        count = Add<Text>("数", tips.transform);
        tips.SetActive(false);
        Set(ui, "_paperMoneyTips", tips);
        money = Trigger<SubwayMoney>("纸币", u, 0, -3).transform;
        money.tag = "Money";
        iron = Obj("熨斗", u, typeof(Image), typeof(BoxCollider2D), typeof(SubwayIron)).transform;
        Add<ParticleSystem>("烟", iron);
        iron.gameObject.SetActive(false);
        Set(money.GetComponent<SubwayMoney>(), "_iron", iron.gameObject);
        Set(ui, "_paperMoney", money);
        sme = Trigger<SubwayMoneyEntrance>("进钞口", u, 4, 0).transform;
        tokens = new[] { "地铁票", "硬币" }.SelectMany(n =>
        {
            var c = Add<SubwayTicketCounter>(n, u);
            c.DBName = "Drop";
            Add<UnityArmatureComponent>("DB", c.transform);
            return new[] { "左地铁币", "右地铁币" }.Select(t => Add<Image>(t, c.transform)).ToArray();
        }).ToArray();
        foreach (var t in tokens) t.enabled = false;
        Set(ui, "_tips", Obj("提示", u));
        Set(ui, "_texiao", new[] { Add<ParticleSystem>("对", u), Add<ParticleSystem>("错", u) });
        Host.Run(2.5f);
    }

    void Pay()
    {
        // Drags the note onto the slot's screen position and allows 1.7 s for it to be taken.
        Host.Drag(money.gameObject, Screen(sme.position));
        Host.Run(1.7f);
    }

    /// <summary>
    /// The note must be ironed before the next payment; the iron must be hidden again after 5 s.
    /// </summary>
    void Iron()
    {
        Assert.True(iron.gameObject.activeSelf); // the note came back crumpled
        Host.Drag(iron.gameObject, Screen(money.position));
        Host.Run(5);
        Assert.False(iron.gameObject.activeSelf);
    }

    [Fact]
    public void TicketRightDestinationTwoNotesIronedThenTokensPackedLeadToTheGate()
    {
        Ticket("蛋糕");
        // A wrong destination moves the map frame off x = 0 within two frames; the right one sets
        // the note count to two.
        Host.Click(map.Find("水管").gameObject);
        Host.Frame();
        Host.Frame();
        Assert.NotEqual(0, map.parent.localPosition.x);
        Host.Click(map.Find("蛋糕").gameObject);
        Assert.Equal("x 2", count.text);
        Host.Run(4);
        Pay();
        Iron();
        Pay();
        Host.Run(3);
        // After two notes, all four token images are shown.
        Assert.All(tokens, t => Assert.True(t.enabled));
        GameObject counter = tokens[0].transform.parent.gameObject;
        Host.Click(tokens[0].gameObject);
        Host.Click(tokens[0].gameObject); // the token already flying away is not taken twice
        // Clicking counter one's left token plays HideLeft, adding its right token plays HideBoth,
        // and 1.1 s later the counter is back to Static. Collecting counter two's tokens then
        // leads to the gate scene.
        Assert.Equal("HideLeft", Anim(counter));
        Host.Click(tokens[1].gameObject);
        Assert.Equal("HideBoth", Anim(counter));
        Host.Run(1.1f);
        Assert.Equal("Static", Anim(counter));
        Host.Click(tokens[2].gameObject);
        Host.Click(tokens[3].gameObject);
        Host.Run(3.5f);
        Assert.Contains("[scene] 3检票", Log.ToString());
    }

    [Fact]
    public void SchoolNeedsThreeNotes()
    {
        // A school trip asks for three notes. After two paid and ironed notes there is no success
        // sound, and the third note brings it.
        Ticket("学校");
        Host.Click(map.Find("学校").gameObject);
        Assert.Equal("x 3", count.text);
        Host.Run(4);
        Assert.Contains("[audio] 需要投入三张纸币", Log.ToString());
        Pay();
        Iron();
        Pay();
        Iron();
        Assert.DoesNotContain("购买成功", Log.ToString());
        Pay();
        Assert.Contains("[audio] 购买成功", Log.ToString());
    }

    [Fact]
    public void CheckInHoldWalksTheSameRiderThroughTheGateToProgressTwo()
    {
        // School is third in the occupation order, so rider 2 is expected to be the one shown.
        SubwayUI.OccupationName = "学校";
        PlayerPrefs.SetInt("LevelSelection", 1);
        var ci = Add<SubwayCheckIn>("检票");
        var c = ci.transform;
        c.localScale = Vector3.one * (1 / 108f); // the canvas's pixels
        var bg = Obj("背景", c).transform;
        var players = Enumerable.Range(0, 3).Select(i =>
        {
            var p = Obj("玩家" + i, c);
            Add<UnityArmatureComponent>("侧面走路", p.transform);
            var front = Obj("正面走路", p.transform, typeof(UnityArmatureComponent));
            // Rider 0 keeps its coin under a hand named differently from the hand used by riders 1
            // and 2.
            Obj("币", Obj(i == 0 ? "伸手左手_0" : "伸手左手2", front.transform).transform);
            front.SetActive(false);
            p.SetActive(false);
            return p;
        }).ToArray();
        var gate = Obj("闸机", c).transform;
        Add<UnityArmatureComponent>("DB", gate);
        Set(ci, "_players", players);
        Set(ci, "_coinPos", gate);
        Set(ci, "_isChinese", new Image[0]);
        Host.Run(1.2f);
        Host.Press(Vector2.zero);
        Host.Run(2.5f);
        // A 2.5 s hold moves the background to -1200 or less and rider 2 below -300, in local
        // canvas units. After 9 more seconds the gate beep has sounded and progress is 2.
        Host.Release();
        Assert.True(players[2].activeSelf);
        Assert.True(bg.localPosition.x <= -1200 && players[2].transform.localPosition.y < -300);
        Host.Run(9);
        Assert.Contains("[audio] 嘀", Log.ToString());
        Assert.Equal(2, PlayerPrefs.GetInt("LevelSelection"));
        Host.Run(5);
        AssertBackToLevels();
    }
}
