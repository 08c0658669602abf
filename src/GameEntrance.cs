/*
 * Runs the title screen: it plays background music and spins two clouds forever in opposite
 * directions. A click on the start button plays its Click animation, and the level selection scene
 * loads when that animation completes.
 */
using DragonBones;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameEntrance : MonoBehaviour
{
    [SerializeField]
    private Button _startBtn;

    private UnityArmatureComponent _playerDB;

    [SerializeField]
    private UnityEngine.Transform[] _clouds;

    [SerializeField]
    private GameObject Anim;

    /// <summary>
    /// Static, so it survives scene loads; it is cleared after the first start, which keeps Anim
    /// hidden when this scene is shown again.
    /// </summary>
    public static bool IsAnim = true;
    // Start is called before the first frame update
    void Start()
    {
        Anim.SetActive(IsAnim);
        Singleton<AudioManager>.Instance.PlayBGM("BGM3");
        _playerDB = _startBtn.transform.GetComponentInChildren<UnityArmatureComponent>();
        _startBtn.onClick.AddListener(() =>
        {
            // Disabled at once so repeated taps cannot add more listeners or trigger more scene
            // loads.
            _startBtn.interactable = false;
            _playerDB.animation.Play("Click",1);
            _playerDB.AddDBEventListener(EventObject.COMPLETE, OnClick);

            Singleton<AudioManager>.Instance.PlayEffect("Start", false);
        });

        _clouds[0].DORotate(new Vector3(0,0,-360), 15,RotateMode.LocalAxisAdd).SetLoops(-1);
        _clouds[1].DORotate(new Vector3(0, 0, 360), 20, RotateMode.LocalAxisAdd).SetLoops(-1);
    }

    private void OnClick(string type, EventObject eventObject)
    {
        IsAnim = false;
        SceneMgr.Instance.LoadNextScene("关卡选择");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
