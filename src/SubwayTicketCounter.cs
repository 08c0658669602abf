//==========================================================================================
//功能：地铁-检票口
//时间：2022/4/13
//==========================================================================================
using DG.Tweening;
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SubwayTicketCounter : MonoBehaviour, IPointerDownHandler
{
    private UnityArmatureComponent _stcDB;

    /// <summary>
    /// Name of the drop animation that PlayDropToken plays once.
    /// </summary>
    public string DBName;

    private int _downCount;  //点击次数

    private int _count;  //移动值

    private void Start()
    {
        _stcDB = transform.GetComponentInChildren<UnityArmatureComponent>();
    }

    /// <summary>
    /// 小卡掉落
    /// </summary>
    public void PlayDropToken()
    {
        Singleton<AudioManager>.Instance.PlayEffect("硬币掉落");
        _stcDB.animation.Play(DBName,1);
        // OnStart removes this listener itself, so the tip hand and the images appear once per
        // drop.
        _stcDB.AddDBEventListener(EventObject.COMPLETE, OnStart);
    }

    private void OnStart(string type, EventObject eventObject)
    {
        _stcDB.RemoveDBEventListener(EventObject.COMPLETE, OnStart);

        CMTipHand.Instance.OnStartTips(transform.position + new Vector3(0.5f, -0.5f, 0), transform.position);

        // Enables every child Image, which makes the tokens visible and tappable.
        Image[] imgs=transform.GetComponentsInChildren<Image>();
        for (int i = 0; i < imgs.Length; i++)
        {
            imgs[i].enabled=true;
        }
    }

    /// <summary>
    /// 按下时
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        CMTipHand.Instance.OnStopTips();
        Singleton<AudioManager>.Instance.PlayEffect("点击音效2");
        Debug.Log(eventData.pointerCurrentRaycast.gameObject.name);

        GameObject stc = eventData.pointerCurrentRaycast.gameObject;
        // Counts taps on this counter. The first tap hides the left or right token in the
        // armature, depending on the hit object's name. The second tap hides both.
        _downCount++;

        if (_downCount == 1)
        {
            if (stc.name == "左地铁币")
            {
                _stcDB.animation.Play("HideLeft", 1);
            }
            if (stc.name == "右地铁币")
            {
                _stcDB.animation.Play("HideRight", 1);
            }
            stc.GetComponent<Image>().DOFade(1, .3f);
        }
        if(_downCount == 2)
        {
            _stcDB.animation.Play("HideBoth", 1);
            stc.GetComponent<Image>().DOFade(1, .3f);
        }
        stcMove(stc);
    }

    /// <summary>
    /// 卡片移动
    /// </summary>
    private void stcMove(GameObject stc)
    {
        // Counts tokens sent; from the second one on, OnStatic waits for the next COMPLETE event.
        _count++;
        // A token on its way can't be tapped again.
        stc.GetComponent<Image>().raycastTarget = false;
        // Each token flies to the world origin and doubles in size over one second, then
        // SubwayUI.PackUpMoney runs and the token is hidden.
        stc.transform.DOMove(Vector2.zero, 1f);  //主卡片移动到0的位置
        stc.transform.DOScale(2f, 1).onComplete = () => 
        {
            transform.parent.GetComponent<SubwayUI>().PackUpMoney();
            stc.SetActive(false);
        };

        // After two taps the dispenser is set back to its static pose once HideBoth has played.
        if (_count >= 2)
        {
            _stcDB.AddDBEventListener(EventObject.COMPLETE, OnStatic);
        }
    }

    private void OnStatic(string type, EventObject eventObject)
    {
        // Removes itself so that only one completion triggers the switch to looping Static.
        _stcDB.RemoveDBEventListener(EventObject.COMPLETE, OnStatic);
        _stcDB.animation.Play("Static",0);
    }
}
