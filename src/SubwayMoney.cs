//==========================================================================================
//功能：金钱拖拽
//时间：2022/4/22
//==========================================================================================
using DG.Tweening;
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;

public class SubwayMoney : MonoBehaviour,IDragHandler
{
    private UnityArmatureComponent _moneyDB;  //钱DB

    /// <summary>
    /// Local position saved in Start and restored each time the money hits a trigger.
    /// </summary>
    private Vector3 _self;  //自己随机位置

    [SerializeField] private GameObject _iron;  //熨斗

    private bool _isIroning;  //是否在熨烫

    private int _moneyindex;  //钱变化

    private float _progress;  //计时

    /// <summary>
    /// Turned off while ironing and for one second after a drop onto a trigger.
    /// </summary>
    private bool _isMove=true;  //是否可以拖动的判错

    public void OnDrag(PointerEventData eventData)
    {
        if(!_isMove)
        {
            return;  //禁止拖动
        }
        Vector2 worldPos=Camera.main.ScreenToWorldPoint(eventData.position);
        transform.position=worldPos;
    }

    private void Start()
    {
        _self=transform.localPosition;

        _moneyDB=transform.GetComponentInChildren<UnityArmatureComponent>();
        _moneyDB.animation.Play("Step3",1);
    }

    /// <summary>
    /// 钱折叠
    /// </summary>
    public void SetFolding()
    {
        // Once DesIron has destroyed the iron, this Unity null check is true and folding is
        // skipped.
        if(_iron==null)
        {
            return;
        }

        _isMove=false;

        _isIroning=true;
        _moneyDB.transform.DOScale(200,2);  //放大钱到200%
        _moneyDB.animation.Play("Static", 1);
        // Puts the iron in place almost at once, then fades it in over a second before the voice
        // line and the tip hand.
        _iron.transform.DOLocalMove(new Vector3(650,0,90), .1f);  //熨斗移动
        _iron.SetActive(true);
        _iron.GetComponent<UnityEngine.UI.Image>().DOFade(1,1).onComplete=
            () => 
            {
                VoiceManager.Instance.PlayVoices("纸币皱了，让我们用熨斗把它烫平吧");
                CMTipHand.Instance.ModifyPos(_iron.transform.position, transform.position);  //引导一
            };

        // Enabling the collider lets SubwayIron's trigger callbacks drive OnPointerDown.
        _iron.GetComponent<BoxCollider2D>().enabled=true;  //熨斗的碰撞器启动
    }

    /// <summary>
    /// 销毁熨斗
    /// </summary>
    public void DesIron()
    {
        Destroy(_iron);
    }

    /// <summary>
    /// 按住熨斗进度条
    /// </summary>
    public void OnPointerDown()
    {
        // Progress builds up by deltaTime on each call. Each full second resets it and moves to
        // the next stage. When _moneyindex reaches 4, ironing ends, the iron fades out and
        // dragging is allowed again.
        _progress+=Time.deltaTime;

        if(_progress>=1)
        {
            _progress=0;
            _moneyindex++;
            if(_moneyindex>=4)
            {
                _iron.GetComponent<BoxCollider2D>().enabled=false;  //关熨斗的碰撞器
                Singleton<AudioManager>.Instance.StopEffect("电熨斗");  //电熨斗音效关闭
                _iron.GetComponent<UnityEngine.UI.Image>().DOFade(0, .5f).onComplete=
                    () => { _iron.SetActive(false); };
                _moneyDB.transform.DOScale(100,.5f);  //钱缩放到100%
                _isMove=true;
                _isIroning=false;
                
                return;
            }
        }

        transform.DOScale(new Vector3(1.2f,1.1f,1),.2f).onComplete=() => { transform.DOScale(Vector3.one,.2f); };//钱点击

        // Shows animation "Step"+index at the progress fraction; for example, index 2 and progress
        // 0.25 shows Step2 one quarter through.
        _moneyDB.animation.GotoAndStopByProgress("Step"+_moneyindex,_progress);  //进度条
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Triggers are ignored during ironing, including the iron's own collider.
        if(_isIroning)
        {
            return;
        }

        Debug.Log(collision.name);
        // The money snaps back and the count is added on the parent's SubwayUI. One second later
        // dragging returns, and if SubwayUI.IsFolding is set, folding restarts from stage 0.
        transform.localPosition=_self;  //回到自己位置
        _isMove=false;
        transform.parent.GetComponent<SubwayUI>().AddMoneyCount();  //添加钱的数量

        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(1,()=> 
        { 
            _isMove=true;
            if(SubwayUI.IsFolding)  //判断是否叠过
            {
                _moneyindex=0;  //重置进度
                SetFolding();  //重新叠钱
            }

            transform.DOLocalMoveY(0,.5f,false);
        });
    }
}
