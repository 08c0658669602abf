/*
 * Provides a shared hint hand, reached through Instance, that fades in, presses, slides from a
 * start to an end point and fades out. It repeats as long as _isHandMove stays set. OnStartTips
 * and OnStartTips2 set the points and start the loop. ModifyPos only changes the points, and
 * OnStopTips only clears the flag.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 提示手的管理器
/// </summary>
public class CMTipHand:MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so callers may use it from their own Start methods.
	/// </summary>
	public static CMTipHand Instance;

	//第一个界面 先自动播放提示手
	public bool				IsPlayTips;

	private SpriteRenderer	 _hand;
	private Vector3			 _startPos;
	private Vector3			 _endPos;

	private bool _isHandMove;

	private void Awake( ) {
		Instance = this;
	}

	private void Start( ) {
		_hand = GetComponent<SpriteRenderer>();

		if( IsPlayTips ) {
			// The start is position-(1,-1) and OnStartTips adds (1,-1), so the hand presses in
			// place at its own position.
			OnStartTips(transform.position - new Vector3(1, -1, 0), transform.position);
		}
	}

	//开始播放提示手
	public void OnStartTips( Vector3 startPos,Vector3 endPos ) {
		Debug.Log("播放提示手");
		_isHandMove = true;
		// Every start point passed in is shifted by (1,-1).
		_startPos = startPos + new Vector3(1, -1, 0);
		_endPos = endPos;
		TipsHandMove();
	}
	
	public void OnStartTips2(Vector3 pos) {
		// Clears every DOTween tween, not only this hand's, before pressing in place at pos.
		DOTween.Clear(false);
		_isHandMove = true;
		_startPos = pos;
		_endPos = pos;
		TipsHandMove();
	}

	//修正位置
	public void ModifyPos( Vector3 startPos,Vector3 endPos ) {
		_isHandMove = true;
		_hand.DOFade(0, 0.2f);
		_startPos = startPos + new Vector3(1, -1, 0);
		_endPos = endPos;
	}

	//停止播放提示手
	public void OnStopTips( ) {
		Debug.Log("停止提示手");
		// The current cycle finishes its tweens, and the loop ends when it reaches TipsHandMove
		// again.
		_isHandMove = false;
	}

	//提示手移动
	private void TipsHandMove( ) {
		if( !_isHandMove )
			return;

		// Each cycle resets the hand to the start point at scale 1.2. It fades in for 0.5 s,
		// shrinks to 0.8, moves to the end for 1 s, grows back and fades out, then repeats.
		transform.position = _startPos;
		transform.localScale = new Vector3(1.2f, 1.2f, 1);
		_hand.DOFade(1, 0.5f).onComplete = ( ) => {
			transform.DOScale(0.8f, 0.5f).onComplete = ( ) => {
				transform.DOMove(_endPos, 1).onComplete = ( ) => {
					transform.DOScale(1.2f, 0.5f);
					_hand.DOFade(0, 0.5f).onComplete = ( ) => {
						TipsHandMove();
					};
				};
			};
		};
	}
}
