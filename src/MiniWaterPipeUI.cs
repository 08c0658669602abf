/*
 * Shows the pipe puzzle's HUD: a 30 second countdown, a click counter, the level number and the
 * retry panel. MiniWaterPipeMgr starts and stops the timer through SetTime and sends clicks
 * through SetOnClicks. When Update runs the time out, SetAgainUI slides the retry panel and
 * buttons into view, and SetTime(false) slides them back out. Two DragonBones armatures run on
 * COMPLETE listeners: the player talks once and then idles, and the level badge plays in a loop
 * together with the level text.
 */
using DragonBones;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MiniWaterPipeUI: MonoBehaviour
{

    [SerializeField] UnityArmatureComponent _playerDB;
    [SerializeField] UnityArmatureComponent _levelDB;
    [SerializeField] Text[] _levelUI;
    
    [SerializeField] Text _onClickUI;
    int _onClick;
    [SerializeField] Text _timeUI;
    private float _time = 30;
    private bool _isStart;
    [SerializeField] Button _againBtn;
    [SerializeField] Button _exitBtn;
    [SerializeField] GameObject _againUI;
    [SerializeField] Image _isChinese;
    
    void Start()
    {
        _isChinese.sprite = LanguageLocalization.GetSprite("汉字游戏结束");
        _isChinese.SetNativeSize();
        _playerDB.animation.Play("Talk",1);
        // OnIdle removes itself, so the switch from talk to idle happens only once.
        _playerDB.AddDBEventListener(EventObject.COMPLETE, OnIdle);
        //第一次开始，先是显示第一关
        _levelDB.animation.Play("Win",1);
        // This listener stays attached. ShowLevelUI replays Win at its end, and that completes
        // again, so the badge and level text cycle for the whole scene.
        _levelDB.AddDBEventListener(EventObject.COMPLETE, ShowLevelUI);
        _againBtn.onClick.AddListener(OnAgainBtn);
        _exitBtn.onClick.AddListener(OnExitBtn);
        SetlevelUI();
    }
    

    private void OnExitBtn()
    {
        SceneMgr.Instance.LoadNextScene("关卡选择");
    }

    // Retry reloads this same scene, which restarts at the saved level.
    private void OnAgainBtn()
    {
        SceneMgr.Instance.LoadNextScene("水管工人小游戏");
    }


    private void ShowLevelUI(string type, EventObject eventObject)
    {
        _levelUI[1].DOFade(1,0.5f);
        _levelUI[0].DOFade(1,0.5f).onComplete = () =>
        {
            // Both texts stay fully visible for 4 seconds before they fade out.
            WaitToDoSomething.Instance.WaitForTimeToDo(4, () =>
            {
                _levelUI[1].DOFade(0,0.5f);
                _levelUI[0].DOFade(0,0.5f).onComplete = () =>
                {
                    _levelDB.animation.Play("Win",1);
                };
            });
        };
    }


    private void OnIdle(string type, EventObject eventObject)
    {
        _playerDB.RemoveDBEventListener(EventObject.COMPLETE, OnIdle);
        _playerDB.animation.Play("Idle",0);
    }

    public void SetTime(bool isTime)
    {
        // Every call resets the click count and the clock to 30 seconds, whether it starts or
        // stops the timer.
        _onClick = 0;
        _onClickUI.text = _onClick.ToString();
        _time = 30;
        _isStart = isTime;
        if (!isTime)
        {
            _againUI.transform.DOLocalMoveY(1500, 0.5f).SetEase(Ease.OutBack);
            _againBtn.transform.parent.DOLocalMoveY(-1050, 0.5f).SetEase(Ease.OutBack);
        }
    }

    public void SetAgainUI()
    {
        Debug.Log("----------------水管小游戏失败加广告-----------");
        AudioManager.Instance.PlayEffect("警报短");
        _againUI.transform.DOLocalMoveY(100, 0.5f).SetEase(Ease.OutBack);
        _againBtn.transform.parent.DOLocalMoveY(-250, 0.5f).SetEase(Ease.OutBack);
    }
    
    public void SetOnClicks()
    {
        _onClick++;
        _onClickUI.text = _onClick.ToString();
    }
    public void SetlevelUI()
    {
        // The saved index is zero-based, so level 0 shows as 1.
        _levelUI[0].text = (PlayerPrefs.GetInt("MiniWaterPipeLevel") + 1).ToString();
    }
    void Update()
    {
        if (_isStart)
        {
            _time -= Time.deltaTime;
            if (_time < 10)
            {
                // "F" with no precision uses the culture's default decimals, usually two. So 9.5
                // seconds shows as 09.50, the same width as values of 10 and above.
                _timeUI.text = "0" + string.Format("{0:F}",_time);
            }
            else
            {
                _timeUI.text = string.Format("{0:F}",_time);
            }

            if (_time <= 0)
            {
                _onClick = 0;
                _isStart = false;
                // The last frame can leave _time below zero, so the label is set to 0.0 directly.
                _timeUI.text = "0.0";
                SetAgainUI();
                Debug.Log("时间到了");
            }
            
        }
    }
}
