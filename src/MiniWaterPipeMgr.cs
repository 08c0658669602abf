/*
 * Runs the pipe puzzle's level sequence. Start opens a mask onto the level saved in PlayerPrefs
 * and then starts the UI timer. NextLevel plays the start pipe and end pipe win animations one
 * after the other, and swaps the level object only while the mask covers the screen. Each step
 * waits on the previous animation's totalTime or a tween's onComplete, so the timer restarts only
 * after the mask has opened again. The saved index is zero-based.
 */
using UnityEngine.UI;
using DG.Tweening;
using DragonBones;
using UnityEngine;

public class MiniWaterPipeMgr: MonoBehaviour
{
    public static MiniWaterPipeMgr Instance;
    [SerializeField] GameObject[] _levels;
    private int _index;
    private MiniWaterPipeUI _ui;
    
    [SerializeField] UnityArmatureComponent _startPipeDB;
    [SerializeField] UnityArmatureComponent _endPipeDB;
    [SerializeField] Transform _mask;
    [SerializeField] GameObject _uiMask;
    [SerializeField] GameObject _teXiao;
    
    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        _ui = GameObject.Find("Canvas").GetComponent<MiniWaterPipeUI>();
        _mask.DOScaleY(0, 0.5f).onComplete = () =>
        {
            _ui.SetTime(true);
        };
        _index = PlayerPrefs.GetInt("MiniWaterPipeLevel");
        _levels[_index].SetActive(true);
    }

    public void SetOnClicks()
    {
        _ui.SetOnClicks();
    }

    public void NextLevel()
    {
        Debug.Log(_index);
        // Index 9 is the last level, so _levels needs at least ten entries. Finishing that level
        // resets the saved progress to 0 and leaves the scene.
        if (_index >= 9)
        {
            PlayerPrefs.SetInt("MiniWaterPipeLevel", 0);
            SceneMgr.Instance.LoadNextScene("关卡选择");
            return;
        }
        _ui.SetTime(false);
        // _uiMask stays on through both win animations and the mask tween, until the new level is
        // active.
        _uiMask.SetActive(true);
        _startPipeDB.animation.Play("Win",1);
        AudioManager.Instance.PlayEffect("冲水短");
        WaitToDoSomething.Instance.WaitForTimeToDo(_startPipeDB.animation.lastAnimationState.totalTime, () =>
        {
            _endPipeDB.animation.Play("Win",1);
            AudioManager.Instance.PlayEffect("闪亮5");
            GameObject.Find("胜利特效").GetComponent<ParticleSystem>().Play();
            WaitToDoSomething.Instance.WaitForTimeToDo(_endPipeDB.animation.lastAnimationState.totalTime, () =>
            {
                //开始加载下一关
                _mask.DOScaleY(1.5f, 0.5f).onComplete = () =>
                {
                    _levels[_index].SetActive(false);
                    _index++;
                    PlayerPrefs.SetInt("MiniWaterPipeLevel", _index);
                    _ui.SetlevelUI();
                    _levels[_index].SetActive(true);
                    _uiMask.SetActive(false);
                    _mask.DOScaleY(0, 0.5f).onComplete = () =>
                    {
                        _ui.SetTime(true);
                        _teXiao.SetActive(false);
                    };
                    
                    // The end pipe moves to the height that the new level reports.
                    _endPipeDB.transform.DOMoveY(_levels[_index].GetComponent<MiniWaterPipeLevel>().GetDBy(), 0.3f);
                    // A play count of 0 makes DragonBones loop the idle animations.
                    _startPipeDB.animation.Play("Idle",0);
                    _endPipeDB.animation.Play("Idle",0);
                };
            });
        });
    }
    
}
