/*
 * Runs the find-the-odd-character game. Tips moves to the next level and sets its grid size,
 * number of odd characters and time. NextLevel fills the grid through the CreateGem coroutine, and
 * clicks on cells come back through AddFont or Chance. When time runs out the countdown bar calls
 * Fail, which reveals the missed cells; after a win it calls AddMark while the leftover time
 * drains. Reciprocal clears the grid before the next round. _levelIndex and _errorFont are saved
 * in PlayerPrefs so a later run resumes there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ModificationsManager : MonoBehaviour
{
    public static ModificationsManager Instance;
    private List<GameObject> _fontList = new List<GameObject>();
    [SerializeField] GameObject _tips;
    [SerializeField] GameObject _reciprocal;
    [SerializeField] Transform[] _fontParent;
    [SerializeField] GameObject _fontItem;
    private GameObject _curItem;
    private bool _tipsBool = true;
    private ModificationsUI _ui;
    
    private int _levelIndex;
    private int _maxLevel;
    private int _errorFont;
    private int _time;
    /// <summary>
    /// Holds the one-based numbers of the odd cells; CreateGem, FailFont and Reciprocal all use it.
    /// </summary>
    private List<int> _numList = new List<int>();
    [SerializeField] GameObject _teXiao;
    [SerializeField] string[] _fonts = new string[2];
    private int _fontCount = 20;
    private int _shakeDirection = 1;
    private int _badFontIndex;  
    private int _goodFontIndex;
    private bool _isFail = true;
    [SerializeField] Sprite _redCircle;
    private bool _isCreating;
    private int _errorFontCount = 3;
    public Sprite TianZi;
    private int _index;
    private IEnumerator _failFont;
    /// <summary>
    /// These coroutine handles let AddFont stop the reveal and let Reciprocal stop the grid fill.
    /// </summary>
    private IEnumerator _createGem;

    public bool IsLevel;

    void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Destroy(Instance);
    }

    // Start is called before the first frame update
    void Start()
    {
        _ui = GameObject.Find("Canvas").GetComponent<ModificationsUI>();
        _fonts[0] = "汉字找茬/字体";
        _fonts[1] = "汉字找茬/汉字";
        Sprite[] all = Resources.LoadAll<Sprite>("汉字找茬");
        // Each level loads one sprite from each of the two _fonts prefixes, so half the sprites in
        // the folder is taken as the level count.
        _maxLevel = all.Length/2;
        Debug.Log("总关卡："+all.Length/2);
        if (IsLevel)
        {
            _levelIndex = 0;
            _errorFont = 0;
            _maxLevel = 3;
        }
        else
        {
            // The saved values are the ones Tips stored after its increment. Subtracting 1 lets
            // the first Tips call land back on them, so a save of 7 and 3 resumes at level 7 with
            // 3 odd characters.
            _levelIndex = PlayerPrefs.GetInt("ModiLevelIndex") - 1;
            _errorFont =  PlayerPrefs.GetInt("ModiErrorFont") - 1;
        }
       
        // With nothing saved both reads give -1. Play then starts from level 0, and Tips lifts it
        // to level 1 with one odd character.
        if (_levelIndex < 0)
        {
            _levelIndex = 0;
            _errorFont = 0;
        }
        // A level resumed past 5, 10 or 15 keeps the bigger grid (24, 28, 32 cells) that Tips
        // switches to there.
        int grid = Mathf.Min(_levelIndex / 5, 3);
        _fontParent[grid].gameObject.SetActive(true);
        _fontCount = 20 + grid * 4;
        Debug.Log("当前关卡："+(_levelIndex+1));
    }

    public void Chance(bool b)
    {
        // The direction flips on every call, so successive shakes punch by (-10,-10) and then
        // (10,10); afterwards the panel eases back to local zero.
        _shakeDirection *= -1;
        _ui.transform.GetChild(0).DOPunchPosition(new Vector3(_shakeDirection *10,_shakeDirection*10,0),0.5f,10,1).onComplete = () =>
        {
            _ui.transform.GetChild(0).DOLocalMove(Vector3.zero,0.2f);
        };
       _ui.Chance(b);
    }
    

    public void Tips()
    {
        
        if (_teXiao != null)
        {
            _teXiao.SetActive(false);
        }
        _errorFontCount = 0;
        _levelIndex++;
        _errorFont++;
        // Levels 5, 10 and 15 switch to the next larger grid and reset the odd count to 1. So the
        // count climbs from 1 to 4 over levels 1-4, and from 1 to 5 over levels 5-9 and again over
        // levels 10-14.
        switch (_levelIndex)
        {
            case 5:
                _fontParent[1].gameObject.SetActive(true);
                _fontCount = 24;
                _errorFont = 1;
                break;
            case 10:
                _fontParent[2].gameObject.SetActive(true);
                _fontCount = 28;
                _errorFont = 1;
                break;
            case 15:
                _fontParent[3].gameObject.SetActive(true);
                _fontCount = 32;
                _errorFont = 1;
                break;
        }
        // Time is 5 seconds, 6 with four odd characters and 7 with five. Level 9, for example,
        // reached from the start has five odd characters and gets 7 seconds.
        _time = 5;
        if (_errorFont == 4)
        {
            _time = 6;
        }
        if (_errorFont == 5)
        {
            _time = 7;
        }

        if (IsLevel)
        {
            _time = 10;
        }
       
       
        _ui.SetTime(_time);
        MddificationsNorPro.Instance.SetMaxPro(_time);
        
        // Progress is saved only when this level reaches or passes the stored one, so replaying an
        // earlier level keeps the further progress.
        if (_levelIndex >= PlayerPrefs.GetInt("ModiLevelIndex"))
        {
            PlayerPrefs.SetInt("ModiErrorFont",_errorFont);
            PlayerPrefs.SetInt("ModiLevelIndex",_levelIndex);
        }
        
        _ui.SetLevelUI();
        // In IsLevel mode _maxLevel is 3, so reaching level 4 ends the game after three levels.
        if (_levelIndex > _maxLevel)
        {
            //通关成功、
            _ui.SetTime(0);
            MddificationsNorPro.Instance.SetPro(false);
            Debug.Log("完成所有关卡。胜利");
            GameObject.Find("胜利特效").GetComponent<ParticleSystem>().Play();
            WaitToDoSomething.Instance.WaitForTimeToDo(4,() =>
            {
                if (IsLevel)
                {
                    if (PlayerPrefs.GetInt("LevelSelection") == 4)
                    {
                        PlayerPrefs.SetInt("LevelSelection",5);
                    }
                    MessageCenter.DispatchMessage("PLAY_GAMEOVER_ANIM", null);
                }
                else
                {
                    SceneMgr.Instance.LoadNextScene("关卡选择");
                }

            });
        }
        else
        {
            do
            {
                // Range(0, 2) returns 0 or 1, so the loop ends with one of each. This decides at
                // random which prefix supplies the odd character.
                _badFontIndex = UnityEngine.Random.Range(0, 2);
                _goodFontIndex = UnityEngine.Random.Range(0, 2);
            } while (_badFontIndex == _goodFontIndex);
            _ui.Tips(Resources.Load<Sprite>(_fonts[_badFontIndex]+_levelIndex),_errorFont);
            
        }
        
            
        
        
    }

    public void Fail()
    {
        // _isFail is cleared here and set nowhere else in this class, so Fail acts only once per
        // instance.
        if (!_isFail)
        {
            return;
        }
        
        _isFail = false;
        VoiceManager.Instance.PlayVoices("时间到");
        if (_levelIndex == 1)
        {
            // On level 1 _tips sits on the odd cell, so it is removed before the reveal.
            Destroy(_tips);
        }
        StartCoroutine(_failFont = FailFont());
        
    }

    IEnumerator FailFont()
    {
        for (int i = 0; i < _numList.Count; i++)
        {
            // The entries are one-based cell numbers, so subtract 1 to index _fontList.
            int index = _numList[i] -1;
            _fontList[index].GetComponent<Button>().interactable = false;
            _fontList[index].transform.GetChild(0).DOScale(1.5f, 0.5f).onComplete = () =>
            {
                _fontList[index].transform.GetChild(0).DOScale(1, 0.5f);
            };
            // Only cells still flagged, meaning not yet found, get a red circle and a one second
            // pause; found cells are just pulsed.
            if (_fontList[index].GetComponent<ModificationsCharacters>().IsBadGem)
            {
                GameObject redCircle = new GameObject();
                redCircle.AddComponent<Image>().sprite = _redCircle;
                redCircle.transform.SetParent(_fontList[index].transform);
                redCircle.transform.localPosition = Vector3.zero;
                redCircle.transform.localScale = new Vector3(1.4f,1.4f,1.4f);
                yield return new WaitForSeconds(1f);
            }
        }
        _ui.SetAgainUI();
    }

    public void AddMark()
    {
        _ui.SetMark(5);
    }

    public void AddFont()
    {
        _errorFontCount++;
        _ui.SetTeacherHappy();
        // RandomBadItem set _badCount to this level's odd count, so this branch runs on the last
        // find.
        if (_errorFontCount >= _badCount)
        {
            VoiceManager.Instance.PlayVoices("找到啦","太棒了");
            if (_failFont != null)
                StopCoroutine(_failFont);
            Debug.Log("胜利 计算分数");
            AudioManager.Instance.PlayEffect("胜利1");
            _ui.SetTime(0);
            transform.GetChild(0).gameObject.SetActive(true);
            if (_teXiao != null)
            {
                _teXiao.SetActive(true);    
            }
            _ui.SetNextBtn();
            // After one second the bar switches to draining mode and turns the time left into
            // marks.
            WaitToDoSomething.Instance.WaitForTimeToDo(1, () =>
            {
                MddificationsNorPro.Instance.SetPro(true);
            });
        }
        
    }

    public void Reciprocal()
    {
        if (_createGem != null)
            StopCoroutine(_createGem);
        //停止生成，清空错误列表
        _isCreating = false;
        // Clearing the list here keeps the next level's picks in RandomBadItem from mixing with
        // these.
        _numList.Clear();
        for (int i = 0; i < _fontList.Count; i++)
        {
            var graphic = _fontList[i].GetComponent<Image>();
            graphic.DOFade(0, 0.5f);
            graphic.transform.GetChild(0).GetComponent<Image>().DOFade(0,0.5f);
            // Each cell is destroyed at 0.4 s, inside the 0.5 s fade. The list itself is emptied
            // only after 0.5 s, once those objects are gone.
            Destroy(graphic.gameObject,0.4f);
            
        }
        WaitToDoSomething.Instance.WaitForTimeToDo(0.5f, () =>
        {
            _fontList.Clear();
        });
        _reciprocal.SetActive(true);
        _reciprocal.GetComponent<ModificationsReciprocal>().SetTime(3);
    }
    //开始生成
    public void NextLevel()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        _isCreating = true;
        StartCoroutine(_createGem = CreateGem(_fontCount));
    }

    IEnumerator CreateGem(int gemCount)
    {
        RandomBadItem(_errorFont,gemCount);
        for (int i = 0; i < gemCount; i++)
        {
            int badIndex = i+1;
            if(_isCreating){
                _curItem = Instantiate(_fontItem);
                if (!IsLevel)
                {
                    _curItem.GetComponent<Image>().sprite = TianZi;
                }
            }
            else{
                break;
            }
            // gemCount comes from _fontCount, which only takes the values 20, 24, 28 or 32, so one
            // case always applies.
            switch (gemCount)
            {
                case 20:
                    _curItem.transform.SetParent(_fontParent[0]);
                    break;
                case 24:
                    _curItem.transform.SetParent(_fontParent[1]);
                    break;
                case 28:
                    _curItem.transform.SetParent(_fontParent[2]);
                    break;
                case 32:
                    _curItem.transform.SetParent(_fontParent[3]);
                    break;
            }
            
            _curItem.transform.localScale = Vector3.one;
            _fontList.Add(_curItem);
            Transform gemTrans = _curItem.transform.GetChild(0);
            
            // This is a linear scan over _numList, whose entries are one-based like badIndex.
            // _isBad is reset once used so it doesn't carry over to the next cell.
            for( int a = 0; a < _numList.Count; a++){
                if( badIndex == _numList[a] ) _isBad = true;
            }
            if( _isBad ){
                _isBad = false;
                gemTrans.GetComponent<Image>().sprite = Resources.Load<Sprite>(_fonts[_badFontIndex]+_levelIndex);
                _curItem.GetComponent<ModificationsCharacters>().IsBadGem = true;
                // On level 1 the hint _tips is parented to the odd cell at a fixed offset and the
                // cell turns green; on any other level _tips is destroyed.
                if (_levelIndex == 1)
                {
                    _tips.SetActive(true);
                    _tips.transform.parent = _curItem.transform;
                    _tips.transform.localPosition = new Vector3(130f, -125f, 0f);
                    _curItem.GetComponent<Image>().color = Color.green;
                }
                else
                {
                    Destroy(_tips);
                }
                
            }else{
                gemTrans.GetComponent<Image>().sprite = Resources.Load<Sprite>(_fonts[_goodFontIndex]+_levelIndex);
            }
            _curItem.GetComponent<Image>().DOFade(1,0.2f);
            gemTrans.GetComponent<Image>().DOFade(1,0.2f);
            gemTrans.DOPunchScale(new Vector3(0.3f,0.3f,0.3f),0.3f,10);
            // Each cell takes 0.05 s, so a 20-cell grid fills in about one second.
            yield return new WaitForSeconds(0.05f);
        }
        // These lines also run when Reciprocal has cut the loop short.
        Chance(false);
        _ui.SetTime(_time);
        // On level 1 the bar is stopped, so that level runs without the countdown.
        if (_isCreating && _levelIndex == 1)
        {
            MddificationsNorPro.Instance.SetPro(false);
        }
    }
    
    /// <summary>
    /// _badCount holds this level's number of odd cells and is read by AddFont; _isBad is a
    /// per-cell flag used only inside CreateGem.
    /// </summary>
    int _badCount;
    private bool _isBad;
    /// <summary>
    /// 错误文字索引
    /// </summary>
    /// <param name="count">错误数量</param>
    /// <param name="maxCount">总格子数</param>
    private void RandomBadItem(int count, int maxCount)
    {
        _badCount = count;
        do
        {
            // Integer Range excludes its upper bound, so maxCount+1 gives numbers 1..maxCount.
            // Duplicates are skipped, so count must not exceed maxCount or the loop can't finish.
            // For example, 2 of 20 might give 7 and 15.
            int cell = UnityEngine.Random.Range(1, maxCount+1);
            if (!_numList.Contains(cell))
            {
                _numList.Add(cell);
            }
        } while (_numList.Count < count);
    }
}
