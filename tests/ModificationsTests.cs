using System.Linq;
using System.Text.RegularExpressions;
using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds the homework scene (Build(true)) and the character hunt scene (Build(false)) from one
/// layout, so both modes run against the same UI and manager wiring.
/// </summary>
public class ModificationsTests : World
{
    Transform[] _grids;
    Button _next, _again, _exit, _pause, _continue;
    Text _score;
    Transform _lives, _againUI;
    Image _card;
    readonly Sprite _red = new Sprite();

    public ModificationsTests()
    {
        Obj("Voice", null, typeof(VoiceManager)); // kept from the title screen
        Host.AddScene("老师批改作业", () => Build(true));
        Host.AddScene("汉字找茬", () => Build(false));
        Host.AddScene("SceneLoading", () =>
            Set(Add<SceneLoadingCtrl>("SceneLoading"), "_bone", Add<UnityArmatureComponent>("Loading")));
        Host.AddScene("关卡选择", () => { });
    }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects, so a grid that has not been switched on
    /// reports no cells.
    /// </summary>
    ModificationsCharacters[] Cells(int grid) => _grids[grid].GetComponentsInChildren<ModificationsCharacters>();

    void ClickBad(int grid)
    {
        // The wrong cells are copied to an array first, because each click can change the grid
        // being enumerated.
        foreach (var cell in Cells(grid).Where(x => x.IsBadGem).ToArray()) Host.Click(cell.gameObject);
    }

    /// <summary>
    /// Every wrong cell must carry a child Image with the sprite handed to the manager as
    /// _redCircle.
    /// </summary>
    void Circled(int grid) =>
        Assert.All(Cells(grid).Where(x => x.IsBadGem), x => Assert.Contains(x.GetComponentsInChildren<Image>(), i => i.sprite == _red));

    void StartHomework()
    {
        SceneManager.LoadScene("老师批改作业");
        Host.Run(1);
        MessageCenter.DispatchMessage("OnModifications"); // as the start tips send it
        // After these 8 seconds the first grid holds its 20 cells, which the tests read straight
        // away.
        Host.Run(8);
    }

    [Fact]
    public void HomeworkThreeLevelsFoundScoreAndRaiseProgressToFiveThenLevelSelection()
    {
        // A saved progress of 4 should end up as 5 once the three homework levels are cleared.
        PlayerPrefs.SetInt("LevelSelection", 4);
        StartHomework();
        for (int level = 1; level <= 3; level++)
        {
            // Every homework level uses grid 0 with 20 cells.
            Assert.Equal(20, Cells(0).Length);
            if (level == 2)
            {
                Sprite bar = GameObject.Find("条").GetComponent<Image>().sprite;
                Host.Frame();
                Assert.True(bar == null); // the time bar's last crop is let go as the next is made
                // One correct character clicked as wrong costs a life, and the lives are spent
                // from the last icon: the third one's alpha drops to 0.
                Host.Click(Cells(0).First(x => !x.IsBadGem).gameObject);
                Host.Run(1);
                Assert.Equal(0, _lives.GetChild(2).GetComponent<Image>().color.a);
                Host.Click(_pause.gameObject);
                Host.Run(1);
                Assert.Equal(0, Time.timeScale);
                // Fifteen seconds pass while paused, yet the level still scores 100 after
                // continuing, so the timer does not run while paused.
                Host.Run(15);
                Host.Click(_continue.gameObject);
            }
            ClickBad(0);
            Host.Run(7);
            // The score reads 100 on every level, including level 2 with its mistake and pause.
            Assert.Equal("100", _score.text);
            Host.Click(_next.gameObject);
            Host.Run(6.5f);
        }
        Host.Run(4);
        Assert.Equal(5, PlayerPrefs.GetInt("LevelSelection"));
        Assert.Matches(@"\[scene\] SceneLoading[\s\S]*\[scene\] 关卡选择", Log.ToString());
    }

    [Fact]
    public void HomeworkFailsWhenNoLifeIsLeftAndCirclesTheMissedCharacter()
    {
        StartHomework();
        // Four mistakes against three lives end the level, and the fail panel settles at y = 100.
        foreach (var cell in Cells(0).Where(x => !x.IsBadGem).Take(4)) Host.Click(cell.gameObject);
        Host.Run(2);
        Circled(0);
        Assert.Equal(100, _againUI.localPosition.y, 1);
    }

    [Fact]
    public void CharacterHuntResumesAtTheSavedLevelAgainReloadsExitAndLastLevelGoToLevelSelection()
    {
        // Level 15 is the last level. It uses grid 3, and clearing it leaves for level selection.
        PlayerPrefs.SetInt("ModiLevelIndex", 15);
        for (int i = 0; i < 2; i++)
        {
            SceneManager.LoadScene("汉字找茬");
            Host.Run(1);
            // The tip card's sprite name ends with the saved level index.
            Assert.EndsWith("15", _card.sprite.name);
            // With no clicks, the level runs out within these 13 seconds and circles the wrong
            // cells.
            Host.Run(13);
            Circled(3);
            Host.Click((i == 0 ? _exit : _again).gameObject);
            Host.Run(i == 0 ? 5 : 8);
        }
        ClickBad(3);
        Host.Run(1);
        Host.Click(_next.gameObject);
        Host.Run(9);
        string log = Log.ToString();
        // Three loads of the hunt scene come from two direct loads plus the reload from "again".
        // Only "exit" and the final "next" go through the loading screen, which gives 2 loading
        // screens and 2 level selections.
        Assert.Equal(3, Regex.Matches(log, @"\[scene\] 汉字找茬").Count);
        Assert.Equal(2, Regex.Matches(log, @"\[scene\] SceneLoading").Count);
        Assert.Equal(2, Regex.Matches(log, @"\[scene\] 关卡选择").Count);
    }

    [Fact]
    public void WrongCellsAreDistinctAndTheGridGrowsAtLevelsFiveTenAndFifteen()
    {
        // Each row is (level, active grid, cell count, wrong count). The grid grows by 4 cells at
        // levels 5, 10 and 15. The saved error count of 5 shows only at level 9.
        foreach (var (level, grid, size, bad) in new[] { (5, 1, 24, 1), (9, 1, 24, 5), (10, 2, 28, 1), (15, 3, 32, 1) })
        {
            if (level == 10)
            {
                // Level 10 is reached by clearing level 9, not by loading a saved index.
                ClickBad(1);
                Host.Run(1);
                Host.Click(_next.gameObject);
                Host.Run(7);
            }
            else
            {
                PlayerPrefs.SetInt("ModiLevelIndex", level);
                PlayerPrefs.SetInt("ModiErrorFont", 5);
                SceneManager.LoadScene("汉字找茬");
                Host.Run(8);
            }
            Assert.Equal(size, Cells(grid).Length);
            Assert.Equal(bad, Cells(grid).Count(x => x.IsBadGem));
        }
    }

    /// <summary>
    /// level is true for homework. The teacher object is only active in the mini game, and only
    /// grid 0 starts active.
    /// </summary>
    void Build(bool level)
    {
        Obj("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        Camera.main.transform.position = new Vector3(0, 0, -10);
        Obj("胜利特效", null, typeof(ParticleSystem));
        Obj("字体通关彩带", null, typeof(ParticleSystem), typeof(SpriteRenderer));
        var ui = Add<ModificationsUI>("Canvas");
        ui.IsMiniGame = !level;
        Transform c = ui.transform, panel = Obj("面板", c).transform;
        _grids = Enumerable.Range(0, 4).Select(i => Obj("格" + i, panel).transform).ToArray();
        for (int i = 1; i < 4; i++) _grids[i].gameObject.SetActive(false);
        Transform prefabs = Obj("prefabs").transform;
        prefabs.gameObject.SetActive(false);
        var item = Obj("字", prefabs, typeof(Image), typeof(Button), typeof(ModificationsCharacters));
        Add<Image>("字", item.transform);
        var tips = Obj("提示", c);
        Add<Image>("底", tips.transform);
        Add<Text>("数", tips.transform);
        _card = Add<Image>("字", tips.transform);
        tips.SetActive(false);
        _lives = Obj("机会", c).transform;
        for (int i = 0; i < 3; i++) Add<Image>("命", _lives);
        Transform pos = Obj("分", c).transform;
        Obj("框", pos);
        var teacher = Obj("老师", c);
        teacher.SetActive(!level);
        var nextPanel = Obj("下一关", c);
        _next = Add<Button>("下一关按钮", nextPanel.transform);
        nextPanel.SetActive(false);
        _againUI = Obj("失败", c).transform;
        var againPanel = Obj("按钮", c).transform;
        _again = Add<Button>("再来", againPanel);
        _exit = Add<Button>("退出", againPanel);
        var pause = Add<ModificationsPause>("暂停", c);
        _pause = Add<Button>("暂停按钮", pause.transform);
        var mask = Add<Image>("遮罩", c);
        mask.gameObject.SetActive(false);
        Set(pause, "_images", new[] { mask, Add<Image>("列表", c) });
        Set(pause, "_continuebtn", _continue = Add<Button>("继续", c));
        Set(pause, "_returnbtn", Add<Button>("返回", c));
        Set(pause, "_modi", Obj("modi", c));
        Transform count = Obj("倒数", c).transform;
        Obj("底", count).SetActive(false);
        var rec = Obj("321", count, typeof(Image), typeof(ModificationsReciprocal));
        Set(rec.GetComponent<ModificationsReciprocal>(), "_recs", new Sprite[4]);
        var text = Add<Text>("+5", prefabs);
        // Fields are assigned by name, so each string must match a field of ModificationsUI.
        foreach (var (f, v) in new (string, object)[] {
            ("_timeUI", _score = Add<Text>("分数", c)), ("_againBtn", _again), ("_exitBtn", _exit),
            ("_againUI", _againUI.gameObject), ("_nextBtn", _next), ("_levelUI", Add<Text>("关卡", c)),
            ("_teacherDB", Add<UnityArmatureComponent>("DB", teacher.transform)), ("_startTips", Obj("开始提示", c)),
            ("_isChinese", new[] { Add<Image>("a", c), Add<Image>("b", c) }), ("_isChineseText", new Text[0]),
            ("_mask", Obj("mask", c)), ("_tips", tips), ("_pause", pause), ("_chance", _lives.gameObject),
            ("_teXiao", text.gameObject), ("_pos", pos), ("_teXiao2", Obj("星", prefabs).transform) })
            Set(ui, f, v);
        var bar = Add<Image>("条", c);
        // The time bar starts with a real sprite, so the homework test can see it being released.
        bar.sprite = Resources.Load<Sprite>("汉字找茬/字体1");
        Set(Add<MddificationsNorPro>("进度条"), "_img", bar);
        var mgr = Add<ModificationsManager>("Manager");
        Obj("胜利", mgr.transform).SetActive(false);
        var hand = Obj("手", null, typeof(SpriteRenderer), typeof(ModificationsHand));
        hand.SetActive(false);
        mgr.IsLevel = level;
        mgr.TianZi = new Sprite();
        Set(mgr, "_tips", hand);
        Set(mgr, "_reciprocal", rec);
        Set(mgr, "_fontParent", _grids);
        Set(mgr, "_fontItem", item);
        Set(mgr, "_redCircle", _red);
    }
}
