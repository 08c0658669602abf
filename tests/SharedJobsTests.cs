using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Covers the loading screen, level selection, start tips, audio, messaging, config, language and
/// decoration behaviours.
/// </summary>
public class SharedJobsTests : World
{
    UnityArmatureComponent _bone, _route;
    LevelBtnItem[] _items;
    Transform _map;

    /// <summary>
    /// The text is escaped, so brackets in log tags match literally.
    /// </summary>
    int Count(string text) => Regex.Matches(Log.ToString(), Regex.Escape(text)).Count;

    void Loading() => Host.AddScene("SceneLoading", () =>
        Set(Add<SceneLoadingCtrl>("SceneLoading"), "_bone", _bone = Add<UnityArmatureComponent>("Loading")));

    void Levels(int saved)
    {
        PlayerPrefs.SetInt("LevelSelection", saved);
        Host.AddScene("关卡选择", () =>
        {
            var sel = Add<LevelSelection>("关卡选择");
            _map = Obj("All", sel.transform).transform;
            // Button i sits at SelfPosX = -100 - 300 * i, so button 1 is at -400. Only button 1
            // opens a scene that is registered here.
            _items = new LevelBtnItem[6];
            for (int i = 0; i < 6; i++)
            {
                var b = Add<Button>("关卡" + i, _map);
                b.onClick.AddListener(sel.OnClickError);
                _items[i] = b.gameObject.AddComponent<LevelBtnItem>();
                _items[i].SceneName = i == 1 ? "老师批改作业" : "职业" + i;
                _items[i].SelfPosX = -100 - 300 * i;
                Add<UnityArmatureComponent>("DB", b.transform);
            }
            Set(sel, "_cloud", new[] { Obj("云").transform });
            Set(sel, "_routeDB", _route = Add<UnityArmatureComponent>("路线"));
            Set(sel, "_all", _map);
        });
        SceneManager.LoadScene("关卡选择");
        Host.Run(0.5f);
    }

    string Anim(int i) => _items[i].BtnDB.animation.lastAnimationState.name;

    [Fact]
    public void LoadingScreenJumpsCountsTo100ThenLetsTheSceneIn()
    {
        Loading();
        Host.AddScene("职业", () => { });
        SceneMgr.Instance.LoadNextScene("职业");
        Host.Run(3);
        // After 3 seconds the loading armature is jumping and the target scene is still held back.
        // It is entered within the next second.
        Assert.Equal("Jump", _bone.animation.lastAnimationState.name);
        Assert.DoesNotContain("[scene] 职业", Log.ToString());
        Host.Run(1);
        Assert.Contains("[scene] 职业", Log.ToString());
    }

    [Fact]
    public void LevelSelectionUnlocksTheSavedLevelsAndAnOpenOneLoadsOnce()
    {
        Loading();
        Host.AddScene("老师批改作业", () => { });
        Levels(1);
        // The first visit at saved level 1 plays the unlock: the sound twice, "Unlock" on button 1
        // and "Unlock2" on the route.
        Assert.Equal(2, Count("[audio] 闪亮4"));
        Assert.Equal(("Unlock", "Unlock2"), (Anim(1), _route.animation.lastAnimationState.name));
        Host.Run(1);
        // The map scrolls to the saved button's SelfPosX, which is -400 for button 1.
        Assert.Equal(("Idle", -400f), (Anim(0), _map.localPosition.x));
        Levels(1);
        // A second visit with the same saved level replays no unlock: the button idles and the
        // sound count stays 2.
        Assert.Equal(("Idle", 2), (Anim(1), Count("[audio] 闪亮4")));

        ModificationsUI.IsPlayAnim = false;
        Host.Click(_items[2].gameObject);
        Host.Click(_items[1].gameObject);
        Host.Click(_items[0].gameObject);
        // Of the three clicks, only the saved level's button reacts. The locked button 2 and the
        // earlier button 0 play no sound and load nothing.
        Assert.Equal((1, "Click", "Idle"), (Count("[audio] 咚1"), Anim(1), Anim(0)));
        Assert.True(ModificationsUI.IsPlayAnim);
        Host.Run(5);
        Assert.Matches(@"\[scene\] SceneLoading[\s\S]*\[scene\] 老师批改作业", Log.ToString());
        Assert.DoesNotContain("[scene] 职业0", Log.ToString());
    }

    [Fact]
    public void LevelSelectionAtTheFirstAndTheLastSavedLevel()
    {
        Levels(0);
        Host.Run(1);
        // The route animation is "Unlock" plus saved + 1, so 0 gives "Unlock1" and 5 gives
        // "Unlock6". At saved 5 the map sits at 0, not at button 5's -1600.
        Assert.Equal(("Unlock1", -100f), (_route.animation.lastAnimationState.name, _map.localPosition.x));
        // Only the saved level's button stays interactable; the one before it is disabled.
        Assert.Equal((false, true), (_items[0].GetComponent<Button>().interactable, _items[1].GetComponent<Button>().interactable));
        Levels(5);
        Host.Run(1);
        Assert.Equal(("Unlock6", 0f), (_route.animation.lastAnimationState.name, _map.localPosition.x));
        Assert.Equal((false, true), (_items[4].GetComponent<Button>().interactable, _items[5].GetComponent<Button>().interactable));
        Assert.Null(_items[5].GetComponent<EventTriggerListener>());
    }

    [Fact]
    public void StartTipsShowTextsPopTheScoresThenLeaveAndSendTheMessage()
    {
        var tips = Add<GameStartTipsMgr>("Tips");
        var bg = Add<Image>("背景", tips.transform);
        var items = new[] { Obj("项目1", bg.transform), Obj("项目2", bg.transform) };
        foreach (GameObject item in items)
        {
            Add<Image>("圆", item.transform).fillAmount = 0;
            item.SetActive(false);
        }
        GameObject mask = Obj("遮罩");
        Text title = Add<Text>("标题"), skill = Add<Text>("技能一");
        Text[] scores = { Add<Text>("分1"), Add<Text>("分2") };
        Set(tips, "_mask", mask);
        Set(tips, "_goBg", bg.gameObject);
        Set(tips, "_txtTitle", title);
        Set(tips, "_items", items);
        Set(tips, "_txtScores", scores);
        Set(tips, "_txtSkill", new[] { skill });
        (tips.Scores, tips.Title, tips.Audio, tips.Message) = (new[] { 80, 40 }, "老师", "出场", "开始");
        bool sent = false;
        MessageCenter.AddMsgListener("开始", e => sent = true);

        Host.Run(1.1f);
        Assert.Equal(("老师", "技能一", true), (title.text, skill.text, mask.activeSelf));
        Assert.Equal((true, false, 1), (items[0].activeSelf, items[1].activeSelf, Count("[audio] 出场")));
        Host.Run(3);
        // Each item plays the entry sound as it appears, and its circle fills to score / 100: 80
        // gives 0.8.
        Assert.Equal((2, "80", "40"), (Count("[audio] 出场"), scores[0].text, scores[1].text));
        Assert.Equal((0.8f, 0.4f), (items[0].GetComponentInChildren<Image>().fillAmount, items[1].GetComponentInChildren<Image>().fillAmount));
        // The message is sent only after the panel has left, ending at y = 1200.
        Assert.False(sent);
        Host.Run(3.5f);
        Assert.Equal((true, false, 1200f), (sent, mask.activeSelf, ((RectTransform)bg.transform).anchoredPosition.y));
    }

    [Fact]
    public void VoicesAndSoundsPlayStopAndMute()
    {
        var voices = Add<VoiceManager>("VoiceManager");
        AudioManager audio = Singleton<AudioManager>.Instance;
        Host.Frame();
        audio.PlayBGM("BGM1");
        // Asking for the BGM that is already playing does not start it again, so it is logged
        // once.
        audio.PlayBGM("BGM1");
        AudioSource once = audio.PlayEffect("咚"), loop = audio.PlayEffect("电熨斗", true);
        // An unknown voice name returns null and logs nothing.
        Assert.Null(voices.PlayVoices("没有"));
        voices.PlayVoices("找到啦", "太棒了");
        Host.Run(1.5f);
        Assert.Equal((1, false, true, false), (Count("[audio] BGM1"), once.isPlaying, loop.isPlaying, voices.IsFinishEffect));
        audio.StopEffect("电熨斗");
        Host.Run(1);
        Assert.True(voices.IsFinishEffect);
        Assert.False(loop.isPlaying);
        string log = Log.ToString();
        Assert.True(log.IndexOf("[audio] 找到啦") < log.IndexOf("[audio] 太棒了"));
        Assert.DoesNotContain("没有", log);

        voices.ChangeVoiceMuteState(true);
        // Muted voices still return a source and are logged with "(muted)".
        Assert.NotNull(voices.PlayVoices("太棒了"));
        Assert.Contains("[audio] 太棒了 (muted)", Log.ToString());
        voices.StopVoice();
        Assert.False(voices.GetComponent<AudioSource>().isPlaying);

        loop = audio.PlayEffect("电熨斗", true);
        voices.PlayVoices("太棒了");
        audio.StopAllEffectAndVoice();
        Assert.Equal((false, false), (loop.isPlaying, voices.GetComponent<AudioSource>().isPlaying));
    }

    [Fact]
    public void AVoiceListRestartsAfterAStopAndEndsUnfinishedAtAMissingName()
    {
        var voices = Add<VoiceManager>("VoiceManager");
        Host.Frame();
        voices.PlayVoices("找到啦", "太棒了");
        Host.Run(1.5f);
        // After a stop, replaying the list starts again from its first voice.
        voices.StopDelayCallVoices();
        voices.PlayVoices("找到啦", "太棒了");
        Assert.Equal(2, Count("[audio] 找到啦"));
        Host.Run(2.5f);
        Assert.True(voices.IsFinishEffect);
        // A missing name in the middle ends the list: the voice after it never plays and
        // IsFinishEffect stays false.
        voices.PlayVoices("找到啦", "没有", "太棒了");
        Host.Run(3);
        Assert.Equal((3, 2, false), (Count("[audio] 找到啦"), Count("[audio] 太棒了"), voices.IsFinishEffect));
    }

    [Fact]
    public void AMessageHandlerThatRemovesItselfLeavesTheOthersRunning()
    {
        int self = 0, other = 0;
        MessageCenter.MessageHandler handler = null;
        // The handler removes itself during dispatch, and the other listener must still run on
        // both dispatches.
        handler = e => { self++; MessageCenter.RemoveMsgListener("M", handler); };
        MessageCenter.AddMsgListener("M", handler);
        MessageCenter.AddMsgListener("M", e => other++);
        MessageCenter.DispatchMessage("M");
        MessageCenter.DispatchMessage("M");
        Assert.Equal((1, 2), (self, other));
    }

    [Fact]
    public void JsonConfigIsReadWarnsOnAnEmptyPathAndThrowsOnAMissingAsset()
    {
        SpreadUINode node = ConfigManagerByJson.AnalysisJson<SpreadUIData>("Config/SpreadUI").SpreadUIList.Single();
        Assert.Equal(("主页", "Main", "UI", "背景"), (node.Name, node.GlobalName, node.Packname, node.Sprite));
        Assert.Null(ConfigManagerByJson.AnalysisJson<SpreadUIData>(""));
        Assert.Contains("[warning] jsonPath IsNullOrEmpty", Log.ToString());
        var e = Assert.Throws<Exception>(() => ConfigManagerByJson.AnalysisJson<SpreadUIData>("Config/没有"));
        Assert.Equal("JSon解析出错！ConfigManagerByJson/AnalysisJson", e.Message);
    }

    [Fact]
    public void LanguageFollowsTheUICulture()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        // The UI culture is restored in finally so that later tests keep the culture they started
        // with.
        try
        {
            foreach (string name in new[] { "Chinese", "English" })
            {
                CultureInfo.CurrentUICulture = new CultureInfo(name == "Chinese" ? "zh-CN" : "en-US");
                Assert.Same(Resources.Load<Sprite>($"Language/{name}/汉字提示"), LanguageLocalization.GetSprite("汉字提示"));
                // An unknown key comes back unchanged.
                Assert.Equal("没有", LanguageLocalization.GetLanguage("没有"));
            }
        }
        finally { CultureInfo.CurrentUICulture = culture; }
    }

    [Fact]
    public void DecorationsSpinSwayDriftPulseSweepAndTheHandFades()
    {
        var ball = Add<LittleFootballDreamDOTween>("球");
        Set(ball, "rotatebool", true).transform.position = new Vector3(0, -8.5f);
        var body = ball.gameObject.AddComponent<Rigidbody2D>();
        var ribbon = Set(Set(Set(Add<LittleFootballDreamDOTween>("彩带"), "ribbon", true), "_pos", new Vector3(2, 0)), "_time", 1f);
        var cloud = Set(Set(Add<LittleFootballDreamDOTween>("云"), "_pos", new Vector3(0, 3)), "_time", 1f);
        var light = Add<SubwayReflectLight>("光");
        light.transform.localPosition = new Vector3(1000, 0);
        Transform tip = Obj("提示").transform;
        Set(Add<WaterPipeTips>("Tips"), "_tips", new[] { tip });
        var hand = Obj("手", null, typeof(SpriteRenderer)).AddComponent<ModificationsHand>();

        Host.Run(0.4f);
        // The ball turns 24 degrees in 0.4 s, which is 60 degrees per second.
        Assert.Equal(24, ball.transform.rotation.eulerAngles.z, 2);
        Assert.InRange(ball.transform.position.y, -9, -8.5f);
        Assert.InRange(body.velocity.y, -1, 0);
        Host.Run(0.6f);
        // After 1 s the ribbon and cloud reach their targets and are back at 0 by 2 s. The light
        // has moved from x 1000 to 100.
        Assert.Equal((30, 2, 3, 100, 1), (Math.Round(ribbon.transform.rotation.eulerAngles.z), Math.Round(ribbon.transform.position.x),
            Math.Round(cloud.transform.position.y), Math.Round(light.transform.localPosition.x), Math.Round(tip.localScale.x, 2)));
        Assert.Equal(1, hand.GetComponent<SpriteRenderer>().material.color.a);
        Assert.True(hand.transform.localScale.x > 1);
        // The press at 1 s makes the tip grow to 1.2 and fades the hand to alpha 0 by 3 s.
        Host.Press(Vector2.zero);
        Host.Run(0.5f);
        Assert.Equal(1.2f, tip.localScale.x, 2);
        Host.Run(0.5f);
        Assert.Equal((0, 0, 0), (Math.Round(ribbon.transform.rotation.eulerAngles.z), Math.Round(ribbon.transform.position.x), Math.Round(cloud.transform.position.y)));
        Host.Run(1);
        Assert.Equal((0, 90), (hand.GetComponent<SpriteRenderer>().material.color.a, hand.transform.localScale.x));
        Host.Run(4.5f);
        Assert.Equal(-1000, light.transform.localPosition.x, 2);
        Host.Run(8);
        // By 14.5 s the light has swept to -1000 and then moved to y = 62, with x back between the
        // two ends.
        Assert.Equal(62, light.transform.localPosition.y);
        Assert.InRange(light.transform.localPosition.x, 101, 999);
    }

    [Fact]
    public void TheBakerCatsBodyAndRightArmSlotsTakeTheTeacherCatsBodyAndSleeve()
    {
        var cat = Add<UnityArmatureComponent>("猫");
        // test is given the armature and swaps its slot displays on its first frame.
        Set(Add<test>("test"), "_DB", cat);
        Host.Frame();
        Assert.Equal("老师猫身体", cat.armature.GetSlot("烘焙师猫身体").display);
        Assert.Equal("老师右手袖", cat.armature.GetSlot("烘焙师猫右手臂").display);
    }
}
