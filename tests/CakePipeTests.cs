/*
 * Drives the cake-making, doughnut and water-pipe mini-games end to end. Each fact builds its
 * scene from bare game objects, fills private fields through Set, then feeds taps, drags and
 * clicks, and runs the host for set spans before it checks positions, active flags, saved prefs,
 * the scene name and the shared log. The constructor registers the loading scene and adds the
 * voice manager and the victory-effect object that every fact shares. BakeryScene and Level are
 * builders whose stored or returned objects the facts then act on. The run spans between inputs
 * matter, because each step's animation must finish before the next input lands.
 */
using System.Collections.Generic;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Animation = UnityEngine.Animation;

public class CakePipeTests : World
{
    /// <summary>
    /// Every fact that finishes loads the loading scene, so that scene is registered here with an
    /// empty setup; the other two objects are created once per instance, before any builder runs.
    /// </summary>
    public CakePipeTests()
    {
        Host.AddScene("SceneLoading", () => { });
        Add<VoiceManager>("VoiceManager");
        Add<ParticleSystem>("胜利特效");
    }

    /// <summary>
    /// Sets the local position, not the world position, so a child lands relative to its parent.
    /// For example, the grinder placed at (0, -4) under the shapes group at (.5, 0) ends up at
    /// world (.5, -4).
    /// </summary>
    static GameObject At(GameObject go, float x, float y)
    {
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// Adds a trigger collider of type T. Width and height apply only when T is a BoxCollider2D,
    /// and x shifts the collider sideways along the object's local x, which is how the pipe mouths
    /// get one box at +.5 and one at -.5.
    /// </summary>
    static T Box<T>(GameObject go, float w = 1, float h = 1, float x = 0) where T : Collider2D
    {
        var c = go.AddComponent<T>();
        c.isTrigger = true;
        c.offset = new Vector2(x, 0);
        if (c is BoxCollider2D b) b.size = new Vector2(w, h);
        return c;
    }

    /// <summary>
    /// Builds a draggable item with a half-unit trigger box, a single drop target, and "Put" as the
    /// armature name it is given for that target.
    /// </summary>
    static T Item<T>(string name, Transform parent, GameObject target) where T : ItemCtrlBase
    {
        var item = Obj(name, parent, typeof(T), typeof(ParticleSystem), typeof(UnityArmatureComponent), typeof(SpriteRenderer)).GetComponent<T>();
        Box<BoxCollider2D>(item.gameObject, .5f, .5f);
        item.Targets = new[] { target };
        item.TargetDBName = "Put";
        return item;
    }

    /// <summary>
    /// _food keeps the four ingredients in the order they are dragged; the other fields keep the
    /// bakery objects that the facts move and tap.
    /// </summary>
    GameObject[] _food = new GameObject[4];
    GameObject _bowl, _fry, _stirrer, _gun, _grinder;

    /// <summary>
    /// Builds the bakery: four hidden ingredients under the pressing hand, each aimed at the bowl;
    /// a hidden stirrer wired to the bowl's armature; the fryer; and a hidden shapes group that
    /// holds the grinder (aimed at the fryer, with four moulds) and the piping gun (aimed at the
    /// grinder's first mould).
    /// </summary>
    void BakeryScene()
    {
        Obj("提示手", null, typeof(SpriteRenderer), typeof(CMTipHand));
        var ui = Add<CakeMakerUI>("UI");
        var player = Obj("角色");
        player.SetActive(false);
        Set(ui, "_playerDB", Add<UnityArmatureComponent>("DB", player.transform));
        Set(ui, "_mask", Add<Image>("遮罩"));
        _bowl = Obj("碗", null, typeof(UnityArmatureComponent));
        Box<CircleCollider2D>(_bowl);
        var hand = At(Obj("下压工具"), 4, -15);
        for (int i = 0; i < 4; i++)
        {
            _food[i] = Item<CMFoodIngredients>("食材", hand.transform, _bowl).gameObject;
            _food[i].GetComponent<CMFoodIngredients>().VoiceName = "";
            _food[i].SetActive(false);
        }
        _stirrer = At(Obj("搅拌器", Obj("搅拌组").transform, typeof(CMStirrer), typeof(CircleCollider2D), typeof(UnityArmatureComponent)), 0, 8);
        Set(_stirrer.GetComponent<CMStirrer>(), "_targetDB", _bowl.GetComponent<UnityArmatureComponent>());
        _stirrer.SetActive(false);
        // The fryer waits below the screen, so that the grinder finds its armature on Start.
        _fry = At(Obj("油炸炉", null, typeof(CMFry), typeof(CMFriedFurnace), typeof(UnityArmatureComponent), typeof(ParticleSystem)), 0, -12);
        // The circle collider stays disabled, so only the box collider added next can take drops
        // and taps on the fryer.
        Box<CircleCollider2D>(_fry).enabled = false;
        Box<BoxCollider2D>(_fry);
        var shapes = At(Obj("装饰"), .5f, 0);
        _grinder = At(Item<CMGrindingApparatus>("研磨器", shapes.transform, _fry).gameObject, 0, -4);
        // The moulds are the grinder's only children, spaced two units apart at x = -3, -1, 1 and
        // 3, so GetChild(0) is the mould at -3, which is the gun's target.
        for (int i = 0; i < 4; i++)
            Box<BoxCollider2D>(At(Obj("模具", _grinder.transform, typeof(UnityArmatureComponent), typeof(MeshRenderer)), i * 2 - 3, 0));
        _gun = At(Item<CMGarnishGun>("裱花枪", shapes.transform, _grinder.transform.GetChild(0).gameObject).gameObject, 0, 5);
        // The group is hidden only after its children exist, so grinder and gun start out
        // inactive.
        shapes.SetActive(false);
        var mgr = Add<CakeMakerManager>("CakeMakerManager");
        Set(mgr, "_hand", hand.transform);
        Set(mgr, "_stirrer", _stirrer);
        Set(mgr, "_makeShapes", shapes);
        Set(mgr, "_makeFry", _fry);
        // One frame first, so Start has run on every component before the start message begins
        // cake making.
        Host.Frame();
        MessageCenter.DispatchMessage("OnCakeMaker");
        Host.Run(3);
    }

    [Fact]
    public void DoughnutDoughIsMixedFilledAndFriedThenDecoratingIsAsked()
    {
        // The steps follow the game's order: each ingredient dragged onto the bowl at the origin,
        // the stirrer tapped, one pour of the gun onto each of the four moulds, the grinder
        // dragged onto the fryer, and the fryer tapped. The run ends with the loading scene logged
        // and the scene name set to the decorating scene.
        BakeryScene();
        foreach (GameObject food in _food)
        {
            Pull(food.transform.position, Vector3.zero);
            Host.Run(2);
        }
        Tap(_stirrer.transform.position);
        Host.Run(7);
        Vector3 gunHome = _gun.transform.position;
        for (int i = 0; i < 4; i++)
        {
            Pull(_gun.transform.position, _grinder.transform.GetChild(i).position);
            Host.Run(2.6f);
            if (i == 0) Assert.Equal(gunHome, _gun.transform.position); // back under its moved parent
        }
        Pull(_grinder.transform.position, _fry.transform.position);
        Host.Run(2.5f);
        Tap(_fry.transform.position);
        Host.Run(8);
        Assert.Contains("[scene] SceneLoading", Log.ToString());
        Assert.Equal("装饰甜甜圈", SceneMgr.Instance.SceneName);
    }

    [Fact]
    public void AnIngredientLetGoAwayFromTheBowlGoesBackAndCanBeDraggedAgain()
    {
        BakeryScene();
        Vector3 origin = _food[0].transform.position;
        // The point (-4, 2) lies outside the bowl's collider at the origin, so the ingredient must
        // return to where it started within .6 s. A second drag onto the bowl uses it up: it is
        // hidden and the next ingredient is shown.
        Pull(origin, new Vector3(-4, 2));
        Host.Run(.6f);
        Assert.Equal(origin, _food[0].transform.position);
        Pull(origin, Vector3.zero);
        Host.Run(1.6f);
        Assert.False(_food[0].activeSelf);
        Assert.True(_food[1].activeSelf);
    }

    [Fact]
    public void FourDoughnutsAreBrushedAndSprinkledThenTheGameEnds()
    {
        // Progress starts at 2; the end of the fact expects the win to have raised it to 3.
        PlayerPrefs.SetInt("LevelSelection", 2);
        var prefabs = Obj("预制体");
        prefabs.SetActive(false);
        var doughnut = Obj("甜甜圈", prefabs.transform);
        Add<SpriteRenderer>("草莓", doughnut.transform).color = new Color(1, 1, 1, 0);
        var strips = Obj("碰撞体", doughnut.transform);
        // Ten 3 by .4 strips tagged Doughnut are spaced .3 apart at y = i * .3 - 1.35, from -1.35
        // for i = 0 up to 1.35 for i = 9. The strawberry sprite above starts fully transparent.
        for (int i = 0; i < 10; i++)
            Box<BoxCollider2D>(At(Obj("条", strips.transform), 0, i * .3f - 1.35f), 3, .4f).tag = "Doughnut";
        var candy = Obj("糖果", prefabs.transform, typeof(Candy), typeof(SpriteRenderer), typeof(Rigidbody2D));
        Box<BoxCollider2D>(candy, .2f, .2f);
        var jar = Add<DoughnutCandy>("糖罐", prefabs.transform);
        Set(jar, "_candy", candy);
        Set(jar, "colors", new[] { Color.white });
        Set(jar, "_pos", new[] { At(Obj("点", jar.transform), 1, 0).transform });
        var sprinkle = At(Obj("撒糖果", null, typeof(Animation)), -2.5f, 4).GetComponent<Animation>();
        var mgr = Add<DoughnutManager>("DoughnutManager");
        Set(mgr, "_brushAnim", Add<Animation>("刷子"));
        Set(mgr, "_doughnutPre", doughnut.transform);
        Set(mgr, "_sprinkleCandy", sprinkle);
        // The same jar object fills all three candy slots, so each of the three jar buttons sets
        // up the same candy.
        Set(mgr, "_candys", new[] { jar.gameObject, jar.gameObject, jar.gameObject });
        var ui = Add<DoughnutUI>("Canvas");
        // Each button's LevelBtnItem scene name is its own object name.
        GameObject Btn(string name)
        {
            var b = Obj(name, ui.transform, typeof(Button), typeof(LevelBtnItem));
            b.GetComponent<LevelBtnItem>().SceneName = name;
            return b;
        }
        GameObject colour = Btn("草莓");
        GameObject[] jars = { Btn("糖罐1"), Btn("糖罐2"), Btn("糖罐3") };
        Set(ui, "_colorBtns", new[] { colour.GetComponent<Button>() });
        Set(ui, "_candyBtns", System.Array.ConvertAll(jars, j => j.GetComponent<Button>()));
        Set(ui, "_color", Obj("口味", ui.transform).transform);
        Set(ui, "_decorate", Obj("糖果栏", ui.transform).transform);
        Set(ui, "_tips", Obj("提示", ui.transform));
        Host.Frame();
        // Four rounds of colour, jar and wait, with the jar picked cyclically by i % 3 (0, 1, 2,
        // 0). After rounds 0 to 2 the finished doughnut stands at x = 2.5i - 4, that is -4, -1.5
        // and 1, at y = 3. The fourth round is followed by the end checks instead.
        for (int i = 0; i < 4; i++)
        {
            Host.Click(colour);
            Host.Run(3.2f);
            var d = (Transform)Get(mgr, "_doughnut");
            // The icing alpha, 0 in the prefab, must reach 1 to three decimals after the colour
            // click.
            Assert.Equal(1, d.Find("草莓").GetComponent<SpriteRenderer>().color.a, 3);
            Host.Click(jars[i % 3]);
            Host.Run(2);
            Assert.NotEmpty(d.GetComponentsInChildren<Candy>());
            Host.Run(5.5f);
            if (i < 3) Assert.Equal(new Vector3(2.5f * i - 4, 3), d.position);
        }
        Assert.Equal(3, PlayerPrefs.GetInt("LevelSelection"));
        Assert.Contains("[scene] SceneLoading", Log.ToString());
        Assert.Equal("关卡选择", SceneMgr.Instance.SceneName);
    }

    /// <summary>
    /// Each tuple places a pipe at (x, y) turned by z degrees. The pipe has one mouth object tagged
    /// 水管口 with boxes at local x ±.5, a glow sprite and a click collider. The rotation is set after
    /// the children exist, so the mouths turn with the pipe. The start and end armatures sit at x =
    /// -1.5 and .5, and each is tagged as a mouth with its own box.
    /// </summary>
    static GameObject Level(string name, params (float x, float y, float z)[] pipes)
    {
        var level = Add<WaterPipeLevel>(name);
        var list = new List<GameObject>();
        foreach (var p in pipes)
        {
            var pipe = At(Obj("水管", level.transform, typeof(SpriteRenderer)), p.x, p.y);
            var mouths = Obj("水管口", pipe.transform, typeof(WaterPipe));
            mouths.tag = "水管口";
            Box<BoxCollider2D>(mouths, .2f, .2f, .5f);
            Box<BoxCollider2D>(mouths, .2f, .2f, -.5f);
            Obj("光", mouths.transform, typeof(SpriteRenderer));
            Obj("点击碰撞体", pipe.transform, typeof(BoxCollider2D), typeof(WaterPipeCilck));
            list.Add(mouths);
            pipe.transform.rotation = Quaternion.Euler(0, 0, p.z);
        }
        Set(level, "_waterPipe", list);
        foreach (var (field, x) in new[] { ("_startDB", -1.5f), ("_endDB", .5f) })
        {
            var end = At(Obj(field, level.transform, typeof(UnityArmatureComponent)), x, 0);
            end.tag = "水管口";
            Set(level, field, end.GetComponent<UnityArmatureComponent>());
            Box<BoxCollider2D>(end, .2f, .2f);
        }
        return level.gameObject;
    }

    /// <summary>
    /// A UI canvas with a graphic raycaster; the last fact places an image on it over the tapped
    /// point.
    /// </summary>
    static Transform Canvas() =>
        Obj("Canvas", null, typeof(UIObjectMask), typeof(GraphicRaycaster)).transform;

    [Fact]
    public void TurnedPipesJoinEachLevelThenTheGameEnds()
    {
        // Both levels share one layout. Pipe one at (-1, 0) has mouths at -1.5 and -.5, so it
        // already meets the start at -1.5. Pipe two stands at 90° at the origin, with mouths at
        // (0, ±.5). One tap lays it flat, which puts its mouths at -.5 and .5, where they meet
        // pipe one and the end.
        PlayerPrefs.SetInt("LevelSelection", 3);
        var ui = Canvas().gameObject.AddComponent<WaterPipeUI>();
        Text[] texts = { Add<Text>("关卡", ui.transform), Add<Text>("文字", ui.transform) };
        foreach (Text t in texts) t.transform.localPosition = new Vector3(0, 4);
        Set(ui, "_levelUI", texts);
        Set(ui, "_levelDB", Add<UnityArmatureComponent>("关卡DB", ui.transform));
        GameObject[] levels = { Level("关卡1", (-1, 0, 0), (0, 0, 90)), Level("关卡2", (-1, 0, 0), (0, 0, 90)) };
        levels[1].SetActive(false);
        var mgr = Add<WaterPipeManager>("WaterPipeManager");
        Set(mgr, "_levels", levels);
        Set(mgr, "_mask", Obj("遮罩").transform);
        Set(mgr, "_tips", Obj("提示").transform);
        Host.Frame();
        Tap(Vector3.zero);
        Host.Run(3.5f);
        Assert.False(levels[0].activeSelf);
        Assert.True(levels[1].activeSelf);
        // After level one the level text reads 2.
        Assert.Equal("2", texts[0].text);
        Tap(Vector3.zero);
        Host.Run(7.5f);
        // Exactly two flush sounds, one for each solved level.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(Log.ToString(), @"\[audio\] 冲水短").Count);
        Assert.Equal(4, PlayerPrefs.GetInt("LevelSelection"));
        Assert.Contains("[scene] SceneLoading", Log.ToString());
        Assert.Equal("关卡选择", SceneMgr.Instance.SceneName);
    }

    [Fact]
    public void AnUnjoinedPipeInTheMiddleSetsLaterPipesBackAndATapOnUiTurnsNoPipe()
    {
        var img = Add<Image>("按钮", Canvas());
        ((RectTransform)img.transform).sizeDelta = new Vector2(2, 2);
        var level = Level("关卡", (-1, 0, 0), (0, 3, 90), (0, 0, 0)).transform;
        Host.Run(1);
        // Pipe one loses its click collider. Pipe three reports two joins, but because it comes
        // after the unjoined pipe two it keeps its click collider.
        Assert.Null(level.GetChild(0).Find("点击碰撞体"));
        Assert.Equal(2, level.GetChild(2).GetComponentInChildren<WaterPipe>()._Connect);
        Assert.NotNull(level.GetChild(2).Find("点击碰撞体"));
        Tap(Vector3.zero);
        Host.Run(.5f);
        // While the image covers the point, the tap leaves pipe three at 0°.
        Assert.Equal(0, level.GetChild(2).rotation.eulerAngles.z);
        img.enabled = false;
        Tap(Vector3.zero);
        Host.Run(.5f);
        // With the image disabled, the same tap turns pipe three to 90° (to three decimals), and
        // no flush is logged.
        Assert.Equal(90, level.GetChild(2).rotation.eulerAngles.z, 3);
        Assert.DoesNotContain("冲水短", Log.ToString());
    }
}
