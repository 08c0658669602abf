/*
 * Handles the intro of the baking scene. It waits for the "OnCakeMaker" message, shows the
 * character's talk animation, then shrinks it into a corner and fades out the mask before the
 * first CakeMakerManager.PutFood.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 蛋糕DB控制类
/// </summary>
public class CakeMakerUI : MonoBehaviour {

	[SerializeField]
	private UnityArmatureComponent _playerDB;

	//淡入消失的Image （这里淡出的是input)
	[SerializeField]
	private Image _mask;

	private void Start( ) {
		MessageCenter.AddMsgListener("OnCakeMaker", OnCakeMaker);
	}

	private void OnCakeMaker( MessageEntity msgEntity ) {
		// The listener is removed on first delivery, so the intro runs once.
		MessageCenter.RemoveMsgListener("OnCakeMaker", OnCakeMaker);

		VoiceManager.Instance.PlayVoices("我的职业是烘焙师，让我们做一个美味的甜甜圈吧");
		_playerDB.transform.parent.gameObject.SetActive(true);
		_playerDB.animation.Play("Talk", 1);
		// The next step starts when the single play of "Talk" completes.
		_playerDB.AddDBEventListener(EventObject.COMPLETE, OnStartPutFood);
	}

	//开始放食材
	private void OnStartPutFood( string type, DragonBones.EventObject eventObject ) {
		// A play count of 0 loops "Idle" while the character shrinks to 0.5 and moves to (-750,
		// -300) over 1 s.
		_playerDB.animation.Play("Idle", 0);
		_playerDB.transform.parent.DOScale(0.5f, 1);
		_playerDB.transform.parent.DOLocalMove(new Vector2(-750, -300), 1);
		_mask.DOFade(0, 1).onComplete = ( ) => {
			_mask.gameObject.SetActive(false);
			// The mask is disabled before the ingredients start, after its 1 s fade.
			CakeMakerManager.Instance.PutFood();
		};
	}

	private void Update( ) {
	}
}
