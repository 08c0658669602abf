//==========================================================================================
//功能：工作服饰
//时间：2022/4/20
//==========================================================================================
using DG.Tweening;
using DG.Tweening.Core;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class WorkClothes : MonoBehaviour
{
    /// <summary>
    /// One of these prefabs is picked at random for the character, whichever type the player chose.
    /// </summary>
    [SerializeField] private PlayerClothes[] _playerClothesPre;  //预制体玩家动画
    private PlayerClothes _playerClothes;  //玩家动画

    [SerializeField] private Button _teacherBtn;  //老师按钮
    [SerializeField] private Button _cookBtn;  //厨师按钮
    [SerializeField] private Button _workerBtn;  //工人按钮

    /// <summary>
    /// Each slot flag is true only while the latest choice for that slot matched _typePlayer; every
    /// new choice overwrites it.
    /// </summary>
    private bool _isClothes;  //是否换衣服的判错
    private bool _isMove = true;  //是否需要移动的判错
    /// <summary>
    /// Cleared by the first CreatePlayer call, so only one character is ever created.
    /// </summary>
    private bool _isCrePlayer = true;  //是否需要创建角色

    private bool _isHat;  //是否换帽子的判错

    private bool _isHandpieces;  //是否换配饰的判错

    /// <summary>
    /// Set from the button pressed: 0 for cook, 1 for worker, 2 for teacher. It also selects the
    /// _dialogueBox child and is the value each clothing choice must match.
    /// </summary>
    private int _typePlayer;  //玩家类型

    private UnityArmatureComponent _playerDB;   //玩家DB

    [SerializeField] private Transform _dialogueBox;  //对话框

    [SerializeField]private GameObject _tips;  //提示框

    [SerializeField] private Image[] _isChinese;  //中英文判断

    private void Start()
    {
        for (int i = 0; i < _isChinese.Length; i++)
        {
            _isChinese[i].sprite=LanguageLocalization.GetSprite(_isChinese[i].name);
            _isChinese[i].SetNativeSize();
        }

        MessageCenter.AddMsgListener("OnWorkClothes",OnWorkClothes);

        _cookBtn.onClick.AddListener(() => 
        {
            // Each button wobbles by 10 degrees for 0.2 seconds before creating the character with
            // its type.
            _cookBtn.transform.DOPunchRotation(new Vector3(0,0,10), .2f, 10, 1).onComplete=()
                => { CreatePlayer(0); };
        });

        _workerBtn.onClick.AddListener(() => 
        {
            _workerBtn.transform.DOPunchRotation(new Vector3(0,0,10), .2f, 10, 1).onComplete=()
                => { CreatePlayer(1); };
        });

        _teacherBtn.onClick.AddListener(() => 
        {
            _teacherBtn.transform.DOPunchRotation(new Vector3(0,0,10), .2f, 10, 1).onComplete=()
                => { CreatePlayer(2); };
        });
    }

    /// <summary>
    /// 开始选择职业
    /// </summary>
    /// <param name="msgEntity"></param>
    private void OnWorkClothes(MessageEntity msgEntity)
    {
        MessageCenter.RemoveMsgListener("OnWorkClothes",OnWorkClothes);

        // Slides the button panel to y -350, then spreads the cook and teacher buttons apart and
        // plays the prompt.
        _workerBtn.transform.parent.DOLocalMoveY(-350, .5f).SetEase(Ease.InOutBack).onComplete = () =>
        {
            _cookBtn.transform.DOLocalMoveX(570, .5f);
            _teacherBtn.transform.DOLocalMoveX(-300, .5f);
            VoiceManager.Instance.PlayVoices("选择一套你喜欢的服装吧");
        };
    }

    /// <summary>
    /// 设置提示框
    /// </summary>
    public void SetTips(int index)
    {
        // Works inside the dialogue group for the current type: it hides all of its children and
        // shows only the child at index.
        var dialogueBox = _dialogueBox.GetChild(_typePlayer);

        for (int i = 0; i < dialogueBox.childCount; i++)
        {
            dialogueBox.GetChild(i).gameObject.SetActive(false);
        }
        dialogueBox.GetChild(index).gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置服装按钮
    /// </summary>
    /// <param name="type"></param>
    public void SetClothesBtn(int type)
    {
        _playerClothes.SetClothes(type);

        // A matching type sets the slot flag and plays the happy reaction; a mismatch clears the
        // flag and plays the shake reaction.
        if (type != _typePlayer)
        {
            _isClothes = false;
            ErrorAnim();
        }
        else
        {
            _isClothes = true;
            CorrectAnim();
        }
        // The win check runs after every choice, whether it was right or wrong.
        NextLevel();
    }

    /// <summary>
    /// 设置帽子按钮
    /// </summary>
    /// <param name="type"></param>
    public void SetHatBtn(int type)
    {
        _playerClothes.SetHat(type);

        if (type != _typePlayer)
        {
            _isHat = false;
            ErrorAnim();
        }
        else
        {
            _isHat = true;
            CorrectAnim();
        }
        NextLevel();
    }

    /// <summary>
    /// 设置配饰按钮
    /// </summary>
    /// <param name="type"></param>
    public void SetHandpiecesBtn(int type)
    {
        _playerClothes.SetHandpieces(type);

        if (type != _typePlayer)
        {
            _isHandpieces = false;
            ErrorAnim();
        }
        else
        {
            _isHandpieces = true;
            CorrectAnim();
        }
        NextLevel();
    }

    /// <summary>
    /// 对的动作
    /// </summary>
    private void CorrectAnim()
    {
        VoiceManager.Instance.PlayVoices("就是这个");  //播放语音
        DialogueBox(0);  //对话框缩放
        _playerDB.animation.Play("Happy1",1);  //播放动画
    }

    /// <summary>
    /// 错的动作
    /// </summary>
    private void ErrorAnim()
    {
        // Picks one of the two wrong-answer lines with equal chance.
        if(Random.Range(0,2)==0)
        {
            VoiceManager.Instance.PlayVoices("不对哦");  //播放语音
        }
        else
        {
            VoiceManager.Instance.PlayVoices("不是这个");  //播放语音
        }
        DialogueBox(1);  //对话框缩放
        _playerDB.animation.Play("Shake",1);  //播放动画
    }

    /// <summary>
    /// 玩家移动
    /// </summary>
    /// <param name="posX"></param>
    public void MovePlayer(int posX)
    {
        // Only the first call moves the character, because _isMove is never set back to true in
        // this class.
        if(!_isMove)
        {
            return;  //禁止频繁点击
        }
        _isMove = false;
        _playerClothes.transform.DOLocalMoveX(posX, .5f);  //移动
    }

    /// <summary>
    /// 创建人物
    /// </summary>
    /// <param name="type"></param>
    private void CreatePlayer(int type)
    {
        Singleton<AudioManager>.Instance.PlayEffect("点击音效2");
        // The click sound still plays on later presses that are ignored.
        if(!_isCrePlayer)
        {
            return;  //禁止重复创建
        }
        _isCrePlayer = false;
        _tips.SetActive(true);  //显示提示框

        _typePlayer = type;
        _dialogueBox.GetChild(_typePlayer).gameObject.SetActive(true);  //显示对话框
        // Pulses endlessly between the current scale and 1.2 as a hint.
        _dialogueBox.GetChild(_typePlayer).DOScale(1.2f,.5f).SetLoops(-1,LoopType.Yoyo);  //提示动画
        _cookBtn.transform.DOLocalMoveX(135,.2f).SetEase(Ease.InOutBack);  //X轴移动
        _teacherBtn.transform.DOLocalMoveX(135,.2f).SetEase(Ease.InOutBack).onComplete=
            () => { _cookBtn.transform.parent.DOLocalMoveY(500,.5f); };  //移动完成后执行方法

        _cookBtn.transform.parent.GetComponent<Image>().DOFade(0,2f).onComplete=
            () => { _cookBtn.transform.parent.gameObject.SetActive(false); };

        int index=Random.Range(0,_playerClothesPre.Length);
        _playerClothes=Instantiate(_playerClothesPre[index]);
        
        // Re-parented under child "玩家" with its scale reset, then tweened to that parent's origin
        // over 2 seconds.
        _playerClothes.transform.SetParent(transform.Find("玩家"));
        _playerClothes.transform.localScale=Vector3.one;
        _playerClothes.transform.DOLocalMove(Vector3.zero, 2f);
        _playerDB = _playerClothes.GetComponentInChildren<UnityArmatureComponent>();
        // After any one-shot animation completes, such as Happy1, Shake or Talk, this listener
        // returns the character to looping Idle.
        _playerDB.AddDBEventListener(DragonBones.EventObject.COMPLETE, OnIdle);

    }

    /// <summary>
    /// 玩家待机
    /// </summary>
    private void OnIdle(string type, EventObject eventObject)
    {
        _playerDB.animation.Play("Idle",0);
    }

    /// <summary>
    /// 对话框
    /// </summary>
    /// <param name="scale"></param>
    private void DialogueBox(int scale)
    {
        // 0 shrinks the whole dialogue container to nothing and 1 restores it, over half a second.
        _dialogueBox.DOScale(scale, .5f);
    }

    /// <summary>
    /// 完成方法
    /// </summary>
    private void NextLevel()
    {
        // _tips is destroyed on the first choice; on later calls Unity's null check for destroyed
        // objects skips this.
        if(_tips != null)
        {
            Destroy(_tips);  //销毁提示框
        }
        Singleton<AudioManager>.Instance.PlayEffect("砰");
        Singleton<AudioManager>.Instance.PlayEffect("闪亮5");
        // Win requires all three slots to match the chosen type at the same time.
        if(_isClothes && _isHat && _isHandpieces)
        {
            Debug.Log("胜利");
            _playerDB.animation.Play("Talk",1);  //播放动画
            
            _playerClothes.transform.DOLocalMoveX(0, .5f).onComplete=() 
                => { transform.DOScale(1.3f, 1f); };  //移动后执行方法

            transform.GetComponentInChildren<ClothingType>().EndClothes();

            GameObject.Find("胜利特效").GetComponent<ParticleSystem>().Play();
            Singleton<AudioManager>.Instance.PlayEffect("闪亮3");
            VoiceManager.Instance.PlayVoices("太棒了","让我们去上班吧");
            SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(4, ()=>
            {
                // Four seconds after the win, saved progress moves from 0 to 1 only, and then the
                // game-over message is dispatched.
                if (PlayerPrefs.GetInt("LevelSelection") == 0)
                {
                    PlayerPrefs.SetInt("LevelSelection", 1);
                }

                MessageCenter.DispatchMessage("PLAY_GAMEOVER_ANIM");
            });
        }
    }
}
