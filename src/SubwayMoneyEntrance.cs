//==========================================================================================
//功能：金钱入口
//时间：2022/4/13
//==========================================================================================
using DragonBones;
using UnityEngine;

public class SubwayMoneyEntrance : MonoBehaviour
{
    private UnityArmatureComponent _smeDB;

    private void Start()
    {
        _smeDB = GetComponentInChildren<UnityArmatureComponent>();
    }

    /// <summary>SME完成
    /// 
    /// </summary>
    public void EndDB()
    {
        // Removing the listener first stops OnTips from restarting Tips, so the looping Static
        // pose stays.
        _smeDB.RemoveDBEventListener(EventObject.COMPLETE, OnTips);

        _smeDB.animation.Play("Static",0);
    }

    /// <summary>
    /// SME动画
    /// </summary>
    public void PlayDB()
    {
        // Tips plays once. On COMPLETE, OnTips replays it with play count 0, which loops endlessly
        // in DragonBones. The listener stays attached until EndDB removes it.
        _smeDB.animation.Play("Tips",1);
        _smeDB.AddDBEventListener(EventObject.COMPLETE, OnTips);  //添加监听
    }

    /// <summary>
    /// SME提示
    /// </summary>
    private void OnTips(string type, EventObject eventObject)
    {
        _smeDB.animation.Play("Tips",0);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Money")
        {
            Singleton<AudioManager>.Instance.PlayEffect("加速");
            // Plays CashEnter once whenever a Money-tagged collider enters.
            _smeDB.animation.Play("CashEnter", 1);
        }
    }
}
