/*
 * Runs the mixer. Start slides it up to a local Y of 3.3, then prompts with a voice and the hint
 * hand, and disables the collider on the dough's parent. A click runs the mixer animation and
 * plays the dough's BlendStep animations one after another. After the fourth step the mixer lifts
 * away and calls CakeMakerManager.MakeShapes.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;

/// <summary>
/// 搅拌机的控制类
/// </summary>
public class CMStirrer : MonoBehaviour {

	[SerializeField]
	private UnityArmatureComponent _targetDB;

	private UnityArmatureComponent _stirrerDB ;
	/// <summary>
	/// Starts at 1 because the first animation played is "BlendStep1".
	/// </summary>
	private int _targetIndex = 1;

	private void Start( ) {
		_stirrerDB = transform.GetComponentInChildren<UnityArmatureComponent>();

		transform.DOLocalMoveY(3.3f, 0.5f).SetEase(Ease.InOutBack).onComplete = ( ) => {
			VoiceManager.Instance.PlayVoices("点击搅拌器开始搅拌");
			// The hand starts at pos-(1,-1) and OnStartTips adds (1,-1), so it presses at 1.5 left
			// and 0.5 below the mixer.
			Vector2 pos = transform.position - new Vector3(1.5f, 0.5f, 0);
			CMTipHand.Instance.OnStartTips(pos - new Vector2(1, -1), pos);
		};

		_targetDB.transform.GetComponentInParent<CircleCollider2D>().enabled = false;
	}

	private void OnMouseDown( ) {
		Singleton<AudioManager>.Instance.PlayEffect("机械震动");

		// Disabling the collider makes a second click impossible, so the sequence runs once.
		GetComponent<CircleCollider2D>().enabled = false;

		CMTipHand.Instance.OnStopTips();
		// A play count of 0 makes DragonBones loop "Work2" until it is stopped after the last
		// step.
		_stirrerDB.animation.Play("Work2", 0);

		_targetDB.animation.Play("BlendStep" + _targetIndex, 1);
		_targetDB.AddDBEventListener(EventObject.COMPLETE, OnBlendStep);
	}

	//修改甜甜圈形状
	private void OnBlendStep( string type, DragonBones.EventObject eventObject ) {
		_targetIndex++;

		// Each completion advances the index, so finishing BlendStep4 makes it 5 and ends the
		// loop.
		if( _targetIndex >= 5 ) {
			_stirrerDB.animation.Stop("Work2");
			Singleton<AudioManager>.Instance.StopEffect("机械震动");

			//上升
			transform.DOLocalMoveY(10, 0.5f).SetEase(Ease.InOutBack).onComplete = ( ) => {
				CakeMakerManager.Instance.MakeShapes();
			};
		}
		else {
			_targetDB.animation.Play("BlendStep" + _targetIndex, 1);
		}
	}
}
