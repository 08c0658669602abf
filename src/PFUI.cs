/*
 * Runs the HUD of the "保护企鹅" scene: the level menu, retry, next, exit, help and sunlight buttons,
 * the level intro animation, a run timer and per-type tip counters. Progress lives in PlayerPrefs:
 * "PFLevelIndex" holds the current 0-based level, which each scene reload reads again.
 * "PFLevelBtn"+i equal to 2 marks level i as unlocked. PFMgr.FailCount rises on retry and resets
 * on level change. When the intro ends it calls PFMgr.CreateShape and may reveal the help button.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PFUI : MonoBehaviour
{
    /// <summary>
    /// Static so it survives scene reloads; set by the continue message and cleared when the level
    /// changes.
    /// </summary>
    public static bool IsHelp;

    public Button[] _againBtns;
    public Button _nextBtn;
    public Button[] _exitBtns;

    [SerializeField]
    private Button _menuBtn;
    [SerializeField]
    private Transform _levelBtns;
    [SerializeField]
    private Text[] _levelUI;
    [SerializeField]
    private Transform[] _levelTipsUI;

    public Button SunlightBtn;

    [SerializeField]
    private Transform _tipsUI;
    int _tipsIndex;
    string[] _tipsTypes;

    [SerializeField]
    private Transform _nextShapeUI;

    [SerializeField]
    private RectTransform _seekHelpBtn;
    [SerializeField]
    private GameObject _seekHelpUI;
    [SerializeField]
    private Sprite[] _seekHelpPres;
    [SerializeField]
    private GameObject _PFtipsUI;

    [SerializeField]
    private Text _timeUI;
    bool _isTime;
    float _time;
    bool _isEndTime;

    public bool _watchVideoContinue;

    // Use this for initialization
    void Start()
    {
        _levelBtns.GetComponent<Button>().onClick.AddListener(() =>
        {
            _levelBtns.gameObject.SetActive(false);
        });
        _menuBtn.onClick.AddListener(() =>
        {
            _levelBtns.gameObject.SetActive(true);
        });
        // An unset key reads 0, so the first run unlocks level 0.
        if (PlayerPrefs.GetInt("PFLevelBtn0") == 0)
            PlayerPrefs.SetInt("PFLevelBtn0", 2);
        // Stops at the first key at or below 1, so only a continuous run of levels from the start
        // gets handlers; keys 2,2,1,2 wire buttons 0 and 1 only.
        for (int i = 0; i < _levelBtns.childCount; i++)
        {
            if (PlayerPrefs.GetInt("PFLevelBtn" + i) <= 1)
                break;
            PFLevelBtn levelBtn = _levelBtns.GetChild(i).GetComponent<PFLevelBtn>();
            EventTriggerListener.Get(levelBtn.gameObject).onClick = a =>
            {
                SingletonMono<WaitToDoSomething>.Instance.StopAllCoroutines();
                // The button's LevelIndex is 1-based and is stored 0-based.
                PlayerPrefs.SetInt("PFLevelIndex", levelBtn.LevelIndex - 1);
                SceneManager.LoadScene("保护企鹅");
                Singleton<AudioManager>.Instance.StopAllEffectAndVoice();
                PFMgr.FailCount = 0;
                IsHelp = false;
            };
        }
        for (int i = 0; i < _levelUI.Length; i++)
        {
            _levelUI[i].text = (PlayerPrefs.GetInt("PFLevelIndex") + 1).ToString();
        }

        // Needs one sprite per level index.
        _seekHelpUI.GetComponentInChildren<Button>().GetComponent<Image>().sprite = _seekHelpPres[PlayerPrefs.GetInt("PFLevelIndex")];

        PlayTipsLevel();

        for (int i = 0; i < _againBtns.Length; i++)
        {
            _againBtns[i].onClick.AddListener(() =>
            {
                SingletonMono<WaitToDoSomething>.Instance.StopAllCoroutines();
                SceneManager.LoadScene("保护企鹅");
                Singleton<AudioManager>.Instance.StopAllEffectAndVoice();
                // Two retries make SetFailCount reveal the help button after the next intro.
                PFMgr.FailCount++;
            });
        }

        _nextBtn.onClick.AddListener(() =>
        {
            SingletonMono<WaitToDoSomething>.Instance.StopAllCoroutines();
            // Marks the key for the index now stored as unlocked, then reloads the scene, which
            // reads that index again.
            if (PlayerPrefs.GetInt("PFLevelBtn" + PlayerPrefs.GetInt("PFLevelIndex")) != 2)
                PlayerPrefs.SetInt("PFLevelBtn" + PlayerPrefs.GetInt("PFLevelIndex"), 2);
            SceneManager.LoadScene("保护企鹅");
            Singleton<AudioManager>.Instance.StopAllEffectAndVoice();
            PFMgr.FailCount = 0;
            IsHelp = false;
        });
        for (int i = 0; i < _exitBtns.Length; i++)
        {
            _exitBtns[i].onClick.AddListener(() =>
            {
                SingletonNormal<SceneMgr>.Instance.LoadNextScene("游戏入口");
            });
        }

        _nextShapeUI.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            _nextShapeUI.gameObject.SetActive(false);
            // Hides every child except the last one.
            for (int i = 0; i < _nextShapeUI.childCount - 1; i++)
            {
                _nextShapeUI.GetChild(i).gameObject.SetActive(false);
            }
        });

        _seekHelpBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            // When video continuation applies, the first press opens the continue UI; the
            // "MVContinuePFPenguin" message then sets IsHelp, and later presses open the help
            // panel directly.
            if (_watchVideoContinue)
            {
                if (IsHelp)
                    _seekHelpUI.SetActive(true);
                else
                    WatchVideoContinue.Instance.SetContinueUI(0, true);
            }
            else
            {
                _seekHelpUI.SetActive(true);
            }
        });
        _seekHelpUI.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            _seekHelpUI.SetActive(false);
        });

        // Stops the run timer, then requests the acid rain.
        SunlightBtn.onClick.AddListener(() =>
        {
            MessageCenter.DispatchMessage("PFOnStopTime", null);
            MessageCenter.DispatchMessage("OnCreateAcidRain",null);
        });

        MessageCenter.AddMsgListener("MVContinuePFPenguin", MVContinuePFPenguin);
        MessageCenter.AddMsgListener("PFOnStartTime", OnStartTime);
        MessageCenter.AddMsgListener("PFOnStopTime", OnStopTime);
    }


    private void OnDestroy()
    {
        MessageCenter.RemoveMsgListener("MVContinuePFPenguin", MVContinuePFPenguin);
        MessageCenter.RemoveMsgListener("PFOnStartTime", OnStartTime);
        MessageCenter.RemoveMsgListener("PFOnStopTime", OnStopTime);

    }

    void MVContinuePFPenguin(MessageEntity msgEntity)
    {
        IsHelp = true;
        _seekHelpUI.SetActive(true);
    }

    /// <summary>
    /// 使用过该方块的提示
    /// </summary>
    /// <param name="shapeName"></param>
    public void NextShapeUI(string shapeName)
    {
        // An unset key reads 0, so each shape's tip appears once and is then remembered as 1.
        if (PlayerPrefs.GetInt(shapeName) == 0)
        {
            PlayerPrefs.SetInt(shapeName, 1);
            _nextShapeUI.gameObject.SetActive(true);
            _nextShapeUI.Find(shapeName).gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 设置需要点击的UI类型
    /// </summary>
    /// <param name="types">类型</param>
    public void SetTipsType(string[] types)
    {
        // Slides the tip bar into view; _tipsIndex is not reset here, so NextTips resumes from
        // where it stopped.
        _tipsTypes = types;
        _tipsUI.DOLocalMoveY(400, 1).SetEase(Ease.InOutBack);
        List<string> typeList = new List<string>();
        // Layout trace with two types 80 wide: first centre 100+40=140, cursor 140+20+40=200,
        // second centre 240.
        float posx = 100;
        Image icon = null;
        // Duplicate types only increase their own type's counter.
        for (int i = 0; i < types.Length; i++)
        {
            if (!typeList.Contains(types[i]))
            {
                typeList.Add(types[i]);
                icon = _tipsUI.Find(types[i]).GetComponent<Image>();
                icon.transform.GetChild(0).gameObject.SetActive(true);               
                AddTipsCount(icon.transform, 1);
            }
            else
            {
                AddTipsCount(_tipsUI.Find(types[i]), 1);
            }
        }

        RectTransform rt = _tipsUI.GetComponent<RectTransform>();
        // Base width 350 plus 100 for each extra distinct type; two types give 450.
        rt.sizeDelta = new Vector2(350 + 100 * (typeList.Count - 1), 212);    // 重设UI大小

        for (int i = 0; i < typeList.Count; i++)
        {
            icon = _tipsUI.Find(typeList[i]).GetComponent<Image>();
            posx += icon.GetComponent<RectTransform>().rect.width / 2;
            icon.DOFade(0.5f, 0.5f);
            icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, 20);
            posx += 20 + icon.GetComponent<RectTransform>().rect.width / 2;
        }
    }

    void OnStartTime(MessageEntity msgEntity)
    {
        // Only the first start message counts; later ones have no effect.
        if (_isTime)
            return;
        _isTime = true;
    }

    void OnStopTime(MessageEntity msgEntity)
    {
        // Freezes the timer for the rest of the scene, since Update returns early from then on.
        _isEndTime = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (_isEndTime)
            return;
        if (_isTime)
        {
            _time += Time.deltaTime;
            // Shows the elapsed time rounded to the nearest whole second.
            _timeUI.text = Mathf.Round(_time).ToString();
        }
    }

    void AddTipsCount(Transform tips, int symbol)
    {
        Text num = tips.GetComponentInChildren<Text>();
        // The counter text is parsed as a number; "2" with symbol -1 becomes "1".
        num.text = (float.Parse(num.text) + symbol).ToString();
    }

    /// <summary>
    /// 该类型UI的下一步
    /// </summary>
    public void NextTips()
    {
        // Counts down the types in the order given to SetTipsType, one per call.
        AddTipsCount(_tipsUI.Find(_tipsTypes[_tipsIndex]), -1);
        _tipsIndex++;
        // After the last listed type, slides the bar out to y 1000.
        if (_tipsIndex >= _tipsTypes.Length)
        {
            _tipsUI.DOLocalMoveY(1000, 1).SetEase(Ease.InOutBack);
        }
    }

    /// <summary>
    /// 关卡过场动画
    /// </summary>
    void PlayTipsLevel()
    {
        Image level = _levelTipsUI[0].GetComponent<Image>();
        // Int Random.Range excludes its upper bound, so the +1 lets Radial360 be chosen.
        level.fillMethod = (Image.FillMethod)Random.Range((int)(Image.FillMethod.Horizontal), (int)(Image.FillMethod.Radial360 + 1));
        // Sequence: fill in 0.5 s, slide the title in over 0.5 s, wait 2 s, hide it, empty the
        // fill in 0.3 s, then start play.
        level.DOFillAmount(1, 0.5f).OnComplete(() =>
        {
            _levelTipsUI[1].DOLocalMoveX(0, 0.5f).SetEase(Ease.InOutBack);
            SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(2, () =>
             {
                 _levelTipsUI[1].gameObject.SetActive(false);
                 level.DOFillAmount(0, 0.3f).OnComplete(() =>
                   {
                       level.gameObject.SetActive(false);
                       PFMgr.Instance.CreateShape();
                       _PFtipsUI.SetActive(true);
                       SetFailCount();
                   });
             });
        });
    }

    /// <summary>
    /// 失败次数足够时显示寻求帮助按钮
    /// </summary>
    void SetFailCount()
    {
        // Shows and slides in the help button once at least two retries have been counted.
        if (PFMgr.FailCount >= 2)
        {
            _seekHelpBtn.gameObject.SetActive(true);
            _seekHelpBtn.DOAnchorPosY(-475, 0.5f).SetEase(Ease.InOutBack);
        }
    }
}
