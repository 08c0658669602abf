/*
 * Picks one of three player characters at random when the scene starts, stores a matching name in
 * SubwayUI.OccupationName for the next scene, and then waits for an "OnSubway" message. When the
 * message arrives, the chosen character appears idling. Half a second later the background slides
 * left while the character walks. After a one-second pause the whole object slides down and the
 * "2买票" scene loads. Start must run before the message because OnSubway relies on the index that
 * Start chose.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DragonBones;
using UnityEngine.SceneManagement;

public class Subway : MonoBehaviour
{
    [SerializeField] private GameObject[] _player;  //玩家动画骨架

    private UnityArmatureComponent _playerDB;  //玩家预制体

    private Transform _bg;  //背景

    [SerializeField]private Image _isChinese;  //中英文判断

    /// <summary>
    /// Chosen in Start as 0, 1 or 2 and used as the index into _player, so _player needs at least
    /// three entries.
    /// </summary>
    private int _playerIndex;  //随机数
    private void Start()
    {
        _isChinese.sprite=LanguageLocalization.GetSprite(_isChinese.name);
        _isChinese.SetNativeSize();

        _bg = transform.Find("背景");

        // The integer form of Random.Range excludes its upper bound, so only 0, 1 or 2 come back,
        // and each value has a case below.
        _playerIndex = Random.Range(0,3);  //随机一个玩家

        switch(_playerIndex)
        {
            case 0:
                SubwayUI.OccupationName = "蛋糕";
                break;
            case 1:
                SubwayUI.OccupationName = "水管";
                break;
            case 2:
                SubwayUI.OccupationName = "学校";
                break;
        }

        MessageCenter.AddMsgListener("OnSubway",OnSubway);
    }

    /// <summary>
    /// 开始地铁初始化
    /// </summary>
    /// <param name="msgEntity"></param>
    private void OnSubway(MessageEntity msgEntity)
    {
        // Unsubscribing first means a repeated message cannot restart the sequence.
        MessageCenter.RemoveMsgListener("OnSubway",OnSubway);

        VoiceManager.Instance.PlayVoices("让我们体验一下买地铁票吧");
        _player[_playerIndex].SetActive(true);

        // _playerDB has to be assigned here, before the delayed BgMove call, because BgMove and
        // its callbacks use it.
        _playerDB=_player[_playerIndex].GetComponentInChildren<UnityArmatureComponent>();
        _playerDB.animation.Play("Idle",0);  //玩家待机

        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(.5f,()=> 
        { 
            BgMove();  //执行背景移动
        });
    }

    /// <summary>
    /// 背景移动
    /// </summary>
    private void BgMove()
    {
        Singleton<AudioManager>.Instance.PlayEffect("角色走路");
        _playerDB.animation.Play("Walk",0);  //玩家跑
        // Moves the background from its current local x to -1200 over 3 seconds at constant speed;
        // the walk sound and looping Walk animation last until the tween completes.
        _bg.DOLocalMoveX(-1200,3f).SetEase(Ease.Linear).onComplete=()
            =>
            {
                Singleton<AudioManager>.Instance.StopEffect("角色走路");
                _playerDB.animation.Play("Idle",0);  //玩家待机
                SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(1,()=> 
                { 
                    transform.DOLocalMoveY(-700, 2).onComplete=
                        () => 
                        { 
                            // Clears pending delayed callbacks on the shared timer object before
                            // the scene switch.
                            SingletonMono<WaitToDoSomething>.Instance.StopAllCoroutines();  //关闭所有计时器
                            SceneManager.LoadScene("2买票");  //加载买票场景
                        };
                });  //移动完成后
            };
    }
}
