/*
 * Runs the pipe game's UI. Start plays the level badge's Win animation with ShowLevelUI hooked to
 * its completion and waits for the OnWaterPipe message. That message, handled once, plays the
 * intro voice and Talk animation, switches to Idle when Talk completes, and after the voice ends
 * moves the character to a corner, shrinks it, hides the mask and shows the tip. ShowLevelUI fades
 * the two level texts in, holds them 4 s and fades them out before replaying Win.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class WaterPipeUI : MonoBehaviour {

    [SerializeField]
    private UnityArmatureComponent _playerDB;
    [SerializeField]
    private UnityArmatureComponent _levelDB;
    [SerializeField]
    private Text[] _levelUI;
    [SerializeField]
    private GameObject _tips;
	// Use this for initialization
	void Start ()
    {
        _levelDB.animation.Play("Win", 1);
        // The listener stays attached, so each Win replayed at the end of ShowLevelUI shows the
        // texts again.
        _levelDB.AddDBEventListener(EventObject.COMPLETE, ShowLevelUI);
        MessageCenter.AddMsgListener("OnWaterPipe", OnWaterPipe);
    }

    void OnWaterPipe(MessageEntity msgEntity)
    {
        MessageCenter.RemoveMsgListener("OnWaterPipe", OnWaterPipe);
        // PlayVoices returns the clip, whose length times the move to the corner.
        AudioClip talk1 = VoiceManager.Instance.PlayVoices("我的职业是水管工人，让我们帮忙把水管连接起来吧");
        _playerDB.transform.parent.gameObject.SetActive(true);
        _playerDB.animation.Play("Talk", 1);
        _playerDB.AddDBEventListener(EventObject.COMPLETE, OnIdle);
        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(talk1.length, () =>
        {
            _playerDB.transform.parent.DOLocalMove(new Vector3(-800, -370), 1).onComplete = () =>
              {
                  _tips.SetActive(true);
                  VoiceManager.Instance.PlayVoices("点击水管，旋转水管");
              };
            _playerDB.transform.parent.DOScale(0.35f, 1);
            transform.Find("遮罩").gameObject.SetActive(false);
        });
    }

    void ShowLevelUI(string type,EventObject eventObject)
    {
        _levelUI[1].DOFade(1, 0.5f);
        _levelUI[0].DOFade(1, 0.5f).onComplete = () =>
        {
            SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(4, () =>
            {
                _levelUI[1].DOFade(0, 0.5f);
                _levelUI[0].DOFade(0, 0.5f).onComplete = () =>
               {
                   _levelDB.animation.Play("Win", 1);
               };
            });
        };

    }

    void OnIdle(string type, EventObject eventObject)
    {
        _playerDB.RemoveDBEventListener(EventObject.COMPLETE, OnIdle);
        // A play count of 0 makes DragonBones loop Idle without end.
        _playerDB.animation.Play("Idle", 0);
    }

    public void SetlevelUI(int index)
    {
        // index is zero-based, so level index 1 shows as "2".
        _levelUI[0].text = (index+1).ToString();
    }


    // Update is called once per frame
    void Update ()
    {
		
	}
}
