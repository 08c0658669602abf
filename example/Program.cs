// Does what Unity does for the title screen: holds the scenes that it leads through (built here
// with just the objects their scripts look up, as the scene files would hold them), loads the
// first one and runs frames, tapping in turn the objects named on the command line.
using System;
using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Each command-line argument is the name of an object to tap. Six frames run after every tap,
    /// whether or not the object was found, so that what the tap sets off can play out before the
    /// next one.
    /// </summary>
    static void Main(string[] taps)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Host.AddScene("游戏入口", TitleScreen);
        Host.AddScene("SceneLoading", LoadingScreen);
        Host.AddScene("关卡选择", LevelSelectionScreen);
        SceneManager.LoadScene("游戏入口");
        Host.Run(2);
        foreach (string name in taps)
        {
            // GameObject.Find returns only active objects, so a name whose object is hidden at
            // that moment is reported as missing.
            GameObject target = GameObject.Find(name);
            Console.WriteLine(target == null ? $"[tap] no active object named {name}" : $"[tap] {name}");
            if (target != null) Host.Click(target);
            Host.Run(6);
        }
    }

    /// <summary>
    /// Components are added in the order given, and a null parent leaves the object at the top of
    /// the scene.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    static T Make<T>(string name, Transform parent = null) where T : Component => Make(name, parent, typeof(T)).GetComponent<T>();

    /// <summary>What the editor does with a [SerializeField] field.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// The tag is what lets Camera.main find this camera.
    /// </summary>
    static void Camera() => Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";

    static void TitleScreen()
    {
        Camera();
        Transform canvas = Make("Canvas").transform;
        var entrance = Make<GameEntrance>("游戏入口", canvas);
        var start = Make<Button>("开始按钮", canvas);
        Make<UnityArmatureComponent>("开始按钮动画", start.transform);
        // Fields are named exactly as they are declared in GameEntrance, private ones included,
        // because Set finds them by reflection.
        Set(entrance, "_startBtn", start);
        Set(entrance, "_clouds", new[] { Make("云1", canvas).transform, Make("云2", canvas).transform });
        Set(entrance, "Anim", Make("Anim", canvas));
        var player = Make<GamePlayer>("小人", canvas);
        Make<UnityArmatureComponent>("小人动画", player.transform);
        Set(player, "_pos", new GameObject[0]);
    }

    static void LoadingScreen()
    {
        Camera();
        var loading = Make<SceneLoadingCtrl>("SceneLoading");
        Set(loading, "_bone", Make<UnityArmatureComponent>("跳跳", loading.transform));
    }

    static readonly string[] Levels = { "工作服饰", "1地铁", "制作甜甜圈", "水管工人", "老师批改作业" };

    static void LevelSelectionScreen()
    {
        Camera();
        var selection = Make<LevelSelection>("关卡选择");
        Transform map = Make("地图", selection.transform).transform;
        // For example, i = 2 makes 关卡3 with SceneName 制作甜甜圈 and SelfPosX -1600. Each button sits
        // 800 further left than the one before it.
        for (int i = 0; i < Levels.Length; i++)
        {
            var button = Make<LevelBtnItem>("关卡" + (i + 1), map);
            button.gameObject.AddComponent<Button>();
            button.SceneName = Levels[i];
            button.SelfPosX = -800 * i;
            Make<UnityArmatureComponent>("按钮动画", button.transform);
        }
        // The route armature and the cloud are made as children of the map, which is the same
        // transform that goes into _all.
        Set(selection, "_routeDB", Make<UnityArmatureComponent>("路线", map));
        Set(selection, "_all", map);
        Set(selection, "_cloud", new[] { Make("云", map).transform });
    }
}
