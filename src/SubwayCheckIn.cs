//==========================================================================================
//功能：地铁检票
//时间：2022/4/26
//==========================================================================================
using DG.Tweening;
using DG.Tweening.Core;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class SubwayCheckIn : MonoBehaviour
{
    public static int LevelIndex;  //进到下一关的关卡

    [SerializeField] private GameObject[] _players;  //玩家

    /// <summary>
    /// Derived from SubwayUI.OccupationName in Start; stays 0 if the name matches none of the three
    /// cases.
    /// </summary>
    private int _index;  //玩家下标

    private Transform _bg;  //背景

    [SerializeField]private Transform _coinPos;  //硬币位置

    private UnityArmatureComponent _positive;  //正面骨架

    private UnityArmatureComponent _side;  //侧面骨架

    [SerializeField]private Image[] _isChinese;  //中英文判断

    /// <summary>
    /// Cleared once the character passes below y -300, which stops all input handling and makes
    /// SetCoin run only once.
    /// </summary>
    private bool _isUpdate=true;  //是否开始移动的判错

    /// <summary>
    /// Lets PositiveSide swap from the side armature to the front armature only on its first call.
    /// </summary>
    private bool _isPositiveSide=true;  //是否切换正面和侧面的判错

    private void Start()
    {
        for (int i = 0; i < _isChinese.Length; i++)
        {
            _isChinese[i].sprite=LanguageLocalization.GetSprite(_isChinese[i].name);
            _isChinese[i].SetNativeSize();
        }

        _bg=transform.Find("背景");
        // Slides the scene in over one second, then starts the tip hand.
        transform.DOLocalMoveY(-30,1).onComplete
            = () => { CMTipHand.Instance.OnStartTips(Vector3.zero - new Vector3(1f, -1f, 0), Vector3.zero); };  //手指放到指定位置
        // Maps the name stored by Subway back to the same index, so the same character appears as
        // in the previous scene.
        switch (SubwayUI.OccupationName)
        {
            case "蛋糕":
                _index = 0;
                break;
            case "水管":
                _index = 1;
                break;
            case "学校":
                _index = 2;
                break;
        }
        _players[_index].SetActive(true);
        _positive = _players[_index].transform.Find("正面走路").GetComponent<UnityArmatureComponent>();
        _side = _players[_index].transform.Find("侧面走路").GetComponent<UnityArmatureComponent>();
    }

    private void Update()
    {
        if (!_isUpdate)
        {
            return;
        }
        // Phase one: while the background is still right of local x -1200, holding the mouse
        // scrolls it left. The position is checked in local space but moved in world space.
        if (_bg.localPosition.x > -1200)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Singleton<AudioManager>.Instance.PlayEffect("角色走路");
                _side.animation.Play("Walk", 0);
            }
            if (Input.GetMouseButton(0))
            {
                // Scaled by deltaTime so speed is 8 world units per second regardless of frame
                // rate; at 60 fps that is about 0.13 units per frame.
                _bg.position -= new Vector3(8, 0, 0) * Time.deltaTime;
            }
            if (Input.GetMouseButtonUp(0))
            {
                Singleton<AudioManager>.Instance.StopEffect("角色走路");
                _side.animation.Play("Idle", 0);
            }
        }
        else
        {
            // Phase two: switch once to the front-facing armature, and from then on holding the
            // mouse walks the character downward.
            PositiveSide();
            // Checked before any input, so the frame the character passes -300 starts the coin
            // sequence and no further input is read.
            if (_players[_index].transform.localPosition.y < -300)
            {
                _isUpdate = false;
                SetCoin();
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                Singleton<AudioManager>.Instance.PlayEffect("角色走路");
                _positive.animation.Play("Walk", 0);
            }
            if (Input.GetMouseButton(0))
            {
                // Moves down at 4 world units per second while the button is held.
                _players[_index].transform.position -= new Vector3(0, 4, 0) * Time.deltaTime;
            }
            if (Input.GetMouseButtonUp(0))
            {
                Singleton<AudioManager>.Instance.StopEffect("角色走路");
                _positive.animation.Play("Idle", 0);
            }
        }
        
    }

    /// <summary>
    /// 设置人物切换
    /// </summary>
    private void PositiveSide()
    {
        if(!_isPositiveSide)
        {
            return;
        }
        _isPositiveSide = false;
        _side.gameObject.SetActive(false);
        _positive.gameObject.SetActive(true);
        _positive.animation.Play("Walk",0);
    }

    /// <summary>
    /// 设置硬币
    /// </summary>
    private void SetCoin()
    {
        // Plays StretchOut1 once and waits its full length before taking the coin, so the hand is
        // already extended.
        _positive.animation.Play("StretchOut1", 1);
        float time=_positive.animation.lastAnimationState.totalTime;
        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(time,()=> 
        {
            string handName=string.Empty;
            // Characters 1 and 2 use the same hand bone name and character 0 uses another; the
            // coin is the first child of that hand.
            switch (_index)
            {
                case 0:
                    handName = "伸手左手_0";
                    break;
                case 1:
                    handName = "伸手左手2";
                    break;
                case 2:
                    handName = "伸手左手2";
                    break;
            }
            Transform coin=_positive.transform.Find(handName).GetChild(0);
            // The coin flies to the reader in half a second. Then the reader's Check animation
            // plays once, and its length sets the next wait.
            coin.DOMove(_coinPos.position, .5f).onComplete =
            () => 
            {
                Singleton<AudioManager>.Instance.PlayEffect("嘀");
                UnityArmatureComponent coinDB=_coinPos.GetChild(0).GetComponent<UnityArmatureComponent>();
                coinDB.animation.Play("Check",1);

                VoiceManager.Instance.PlayVoices("欢迎乘坐地铁");
                Singleton<AudioManager>.Instance.PlayEffect("机械3");
                SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(coinDB.animation.lastAnimationState.totalTime, ()
                    =>
                {
                    Singleton<AudioManager>.Instance.StopEffect("机械3");
                    // Local zero is the origin of the hand the coin belongs to, so this returns
                    // the coin to the hand.
                    coin.DOLocalMove(Vector2.zero, .5f).onComplete =
                    () =>
                    {
                        // Next the arm retracts, the character walks down to local y -1500 over 4
                        // seconds, and then the game-over message is dispatched.
                        _positive.animation.Play("StretchOut2", 1);
                        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(_positive.animation.lastAnimationState.totalTime, () =>
                        {
                            Singleton<AudioManager>.Instance.PlayEffect("角色走路");
                            _positive.animation.Play("Walk", 0);
                            _players[_index].transform.DOLocalMoveY(-1500, 4).onComplete =
                            () =>
                            {
                                Singleton<AudioManager>.Instance.StopEffect("角色走路");
                                // Saved progress only moves from 1 to 2; any other stored value is
                                // left unchanged.
                                if (PlayerPrefs.GetInt("LevelSelection") == 1)
                                {
                                    PlayerPrefs.SetInt("LevelSelection", 2);
                                }
                                MessageCenter.DispatchMessage("PLAY_GAMEOVER_ANIM");
                            };
                        });

                    };
                });
            };

        });
    }
}
