/*
 * Runs the typo-finding game's UI around ModificationsManager: the teacher's intro, the panel
 * showing which character to find and how many, three chances, animated score gains and the next,
 * again and exit screens. The static IsPlayAnim decides the intro. On the first load the
 * non-mini-game waits for an "OnModifications" message before OnStart, while later loads start
 * straight away. OnStart then hands off to the manager's Tips.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ModificationsUI : MonoBehaviour
{
    public bool IsMiniGame;
    /// <summary>
    /// Static, so it survives scene reloads; Start clears it, which makes the intro path run only
    /// on the first load.
    /// </summary>
    public static bool IsPlayAnim = true;//判断是否要播动画

    #region 成绩UI
    [SerializeField]
    private Text _timeUI;//时间成绩
    private float _time = 10;
    private bool _isStart;

    [SerializeField]
    private Button _againBtn;
    [SerializeField]
    private Button _exitBtn;
    [SerializeField]
    private GameObject _againUI;

    [SerializeField]
    private Button _nextBtn;
    [SerializeField]
    private Text _levelUI;
    #endregion 成绩UI

    [SerializeField]
    private DragonBones.UnityArmatureComponent _teacherDB;

    [SerializeField]
    private GameObject _startTips;
    [SerializeField]
    private Image[] _isChinese;
    [SerializeField]
    private Text[] _isChineseText;

    [SerializeField]
    private GameObject _mask;

    [SerializeField]
    private GameObject _tips;

    [SerializeField]
    private ModificationsPause _pause;
    [SerializeField]
    private GameObject _chance;
    private float _maxTime;

    [SerializeField]
    private GameObject _teXiao;
    [SerializeField]
    private Transform _pos;
    [SerializeField]
    private Transform _teXiao2;
    /// <summary>
    /// Current score, capped at 100 by SetMark and reset to 0 by SetTime with a nonzero time.
    /// </summary>
    private float _mark;
    /// <summary>
    /// Guards OnStart so its slide and the manager's Tips run only once per instance, even though
    /// Start and OnModifications can both reach it.
    /// </summary>
    private bool _isTipsStart=true;
    /// <summary>
    /// Level number shown outside the mini game, raised by SetNextBtn and capped at 3.
    /// </summary>
    private int _levelindex = 1;
    /// <summary>
    /// Index of the next chance icon to remove. It starts at 2 so children 2, 1 and 0 go in turn,
    /// and -1 means none are left.
    /// </summary>
    private int _child = 2;

    private void Awake()
    {
        MessageCenter.AddMsgListener("OnModifications", OnModifications);
    }

    private void Start()
    {

        // Each text's own object name is the key for its localized string.
        for (int i = 0; i < _isChineseText.Length; i++)
        {
            _isChineseText[i].text = LanguageLocalization.GetLanguage(_isChineseText[i].name);
        }

        _isChinese[0].sprite = LanguageLocalization.GetSprite("汉字提示");
        _isChinese[0].SetNativeSize();

        _isChinese[1].sprite = LanguageLocalization.GetSprite("汉字游戏结束");
        _isChinese[1].SetNativeSize();

        _againBtn.onClick.AddListener(OnAgainBtn);
        _exitBtn.onClick.AddListener(OnExitBtn);
        _nextBtn.onClick.AddListener(OnNextBtn);
        SetLevelUI();

        Debug.Log(_teacherDB);

        // On the first load the mini game starts at once with the teacher idling, and the other
        // game shows _startTips and leaves OnStart to OnModifications. Later loads skip the tips
        // and start directly.
        if (IsPlayAnim)
        {
            IsPlayAnim = false;

            if (IsMiniGame)
            {
                OnStart();

                _teacherDB.animation.Play("Idle",1);
                _teacherDB.AddDBEventListener(EventObject.COMPLETE, OnIdle);
            }
            else
                _startTips.SetActive(true);
        }
        else
        {
            if (!IsMiniGame)
                _teacherDB.transform.parent.gameObject.SetActive(true);

            OnStart();

            _teacherDB.animation.Play("Idle",1);
            _teacherDB.AddDBEventListener(EventObject.COMPLETE, OnIdle);

        }
        
    }


    private void OnModifications(MessageEntity msgEntity)
    {
        // Removed first so only the first message is handled.
        MessageCenter.RemoveMsgListener("OnModifications", OnModifications);

        AudioClip clip = VoiceManager.Instance.PlayVoices("我的职业是老师，让我们把错别字找出来吧");
        _teacherDB.transform.parent.gameObject.SetActive(true);
        _teacherDB.animation.Play("Talk",1);
        _teacherDB.AddDBEventListener(EventObject.COMPLETE, OnIdle);
        // OnStart waits for the voice line to finish, using the clip's length in seconds.
        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(clip.length, () =>
        {
            OnStart();
        });

    }

    /// <summary>
    /// The one-shot animations, played with a count of 1, end here and fall back to Idle, where a
    /// count of 0 loops it without end.
    /// </summary>
    private void OnIdle(string type, EventObject eventObject)
    {
        _teacherDB.animation.Play("Idle",0);
    }

    private void OnDestroy()
    {
        MessageCenter.RemoveMsgListener("OnModifications", OnModifications);
        _teacherDB.RemoveDBEventListener(EventObject.COMPLETE, OnIdle);
    }

    private void OnStart()
    {
        if(!_isTipsStart)
            return;

        _isTipsStart = false;

        // The teacher slides aside, then the mask is removed and the manager's Tips runs.
        _teacherDB.transform.parent.DOLocalMoveX(50, 0.5f).onComplete = () =>
        {
            _mask.SetActive(false);
            ModificationsManager.Instance.Tips();
        };
    }

    private void OnNextBtn()
    {
        Singleton<AudioManager>.Instance.PlayEffect("下一关", false);

        // The button slides off to x = 1500 and then hides its parent panel; the manager's Tips
        // starts at once, without waiting for the slide.
        _nextBtn.transform.DOLocalMoveX(1500, 0.5f).onComplete = () =>
        {
            _nextBtn.transform.parent.gameObject.SetActive(false);
        };

        ModificationsManager.Instance.Tips();
        
    }

    private void OnExitBtn()
    {
        SingletonNormal<SceneMgr>.Instance.LoadNextScene("关卡选择");
    }

    private void OnAgainBtn()
    {
        if (IsMiniGame)
            SceneManager.LoadScene("汉字找茬");
        else
            SceneManager.LoadScene("老师批改作业");
    }



    public void SetTeacherHappy()
    {
        _teacherDB.animation.Play("Happy1",1);
    }

    /// <summary>
    /// Shows the character sprite and its count and pulses the panel. About a second after the
    /// fade-in it fades everything out, and only when that fade ends does the manager start the
    /// countdown through Reciprocal.
    /// </summary>
    public void Tips(Sprite font, int count)
    {
        //声音提示
        VoiceManager.Instance.PlayVoices("让我们找出这个字吧");

        _tips.SetActive(true);
        _tips.transform.DOScale(1.2f, 0.5f);
        _tips.transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.5f);
        Text fontCount = _tips.transform.GetChild(1).GetComponent<Text>();
        fontCount.text = count.ToString();
        fontCount.DOFade(1, 0.5f);
        Image fontImage = _tips.transform.GetChild(2).GetComponent<Image>();
        fontImage.sprite = font;

        fontImage.DOFade(1, 0.5f).onComplete = () =>
        {
            _tips.transform.DOScale(1, 0.5f).onComplete = () =>
            {
                _tips.transform.DOScale(1.2f, 0.5f);
            };
            SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(1, () =>
            {
                _tips.transform.DOScale(1, 0.5f);
                _tips.transform.GetChild(0).GetComponent<Image>().DOFade(0, 0.5f);
                fontCount.DOFade(0, 0.5f);
                fontImage.DOFade(0, 0.5f).onComplete = () =>
                {
                    ModificationsManager.Instance.Reciprocal();
                    _tips.SetActive(false);
                };
            });
        };
    }

    public void SetNextBtn()
    {
        Debug.Log("----------------文字找茬成功加广告-----------");
        _levelindex++;

        // Keeps the number at most 3: from 3, a further win still shows 3.
        if(_levelindex>3)
            _levelindex = 3;

        _nextBtn.transform.parent.gameObject.SetActive(true);
        _nextBtn.transform.DOLocalMoveX(750, 0.5f);
    }

    public void SetLevelUI()
    {
        if (IsMiniGame)
        {
            // The mini game shows the level stored in PlayerPrefs, which reads 0 when the key was
            // never saved.
            _levelUI.text = PlayerPrefs.GetInt("ModiLevelIndex").ToString();
        }
        else
            _levelUI.text = _levelindex.ToString();
    }

    public void SetAgainUI()
    {
        Debug.Log("----------------文字找茬失败加广告-----------");
        // Stops the pause menu from freezing time and closes it through OnContinue before the
        // again panel slides in.
        _pause.SetTimeScaleBool(false);
        _againUI.transform.DOLocalMoveY(100, 0.5f).SetEase(Ease.OutBack);
        _againBtn.transform.parent.DOLocalMoveY(-250, 0.5f).SetEase(Ease.OutBack);
    }


    public void Chance(bool b)
    {
        if (b)
        {
            // While icons remain, a wrong answer plays Shake and blows up and fades icon _child.
            // Once 2, 1 and 0 are gone, the next call reports failure instead.
            if (_child >=0)
            {
                _teacherDB.animation.Play("Shake",1);
                _chance.transform.GetChild(_child).DOScale(2, 0.5f);
                _chance.transform.GetChild(_child).GetComponent<Image>().DOFade(0, 0.5f);
                _child--;
            }
            else
                ModificationsManager.Instance.Fail();
        }
        else
        {
            // Resetting refills the counter and brings every icon back to full size and opacity.
            _child = 2;
            for (int i = 0; i < _chance.transform.childCount; i++)
            {
                _chance.transform.GetChild(i).DOScale(1, 0.2f);
                _chance.transform.GetChild(i).GetComponent<Image>().DOFade(1, 0.2f);
            }
        }

    }

    public void SetTime(float time)
    {
        // A time of exactly 0 shows the marker under _pos, awards 60 points and passes false to
        // the progress bar. Any other time resets the score to 0 and forwards the time to the
        // progress bar.
        if (time == 0)
        {
            _pos.GetChild(0).gameObject.SetActive(true);
            SetMark(60);
            MddificationsNorPro.Instance.SetPro(false);
        }
        else
        {
            _mark = 0;
            _pos.GetChild(0).gameObject.SetActive(false);
            _timeUI.text = _mark.ToString();
            MddificationsNorPro.Instance.SetProgress(time);
        }
    }

    public void SetMark(int value)
    {
        // The score stops at 100.
        if (_mark < 100)
        {
            // Example: at 80, adding 60 gives 100, not 140.
            _mark = Mathf.Min(_mark + value, 100);
        }
        else
            _mark = 100;

        // The effect flies from _pos to the score text; the shown number only changes when it
        // arrives, 0.5 s later.
        Transform teXiao = Instantiate(_teXiao2);
        teXiao.position = _pos.position;
        teXiao.DOMove(_timeUI.transform.position, 0.5f).onComplete = () =>
        {
            _timeUI.transform.DOPunchRotation(new Vector3(0, 0, 10),0.3f).onComplete = ()=> 
            {
                _timeUI.transform.rotation = Quaternion.Euler(Vector3.zero);
            };

            GameObject newteXiao = Instantiate(_teXiao);
            newteXiao.transform.SetParent(_timeUI.transform.parent);
            newteXiao.GetComponent<Text>().text = "+"+value.ToString();
            newteXiao.transform.localPosition = new Vector2(50, -50);
            newteXiao.transform.localScale = Vector3.one;
            newteXiao.SetActive(true);
            newteXiao.transform.DOLocalMoveY(-20, 1);
            newteXiao.GetComponent<Text>().DOFade(0, 1);
            // The "+value" popup rises and fades over one second and is destroyed when that ends.
            Destroy(newteXiao, 1);

            _timeUI.text = _mark.ToString();

            Singleton<AudioManager>.Instance.PlayEffect("奖励1",false);

        };
        // Destroyed after 1 s, by which time its 0.5 s move and callback have run.
        Destroy(teXiao.gameObject, 1);

    }














    private void Update()
    {

    }
}
