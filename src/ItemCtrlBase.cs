using DG.Tweening;
using DragonBones;
using UnityEngine;

/// <summary>
/// 可拖动的道具: the child drags it onto one of its targets. Let go anywhere else, it goes back to
/// where it was.
/// </summary>
public class ItemCtrlBase : MonoBehaviour {

	//放置的目标
	public GameObject[] Targets;
	//目标的骨骼动画名
	public string TargetDBName;
	//放置时的音效
	public string AudioEffect;
	//正在回到原位，不能拖动
	public bool IsFail;

	protected Vector3			_originPos;
	protected ParticleSystem	_ps;
	protected bool				_isCanMove = true;

	private Vector3					_offset;
	private UnityArmatureComponent	_targetDB;

	protected virtual void Start( ) {
		_originPos = transform.position;
		_ps = transform.GetComponentInChildren<ParticleSystem>();
	}

	protected virtual void OnMouseDown( ) {
		// The item keeps the point where it was taken under the finger.
		_offset = transform.position - MousePos();
	}

	private void OnMouseDrag( ) {
		if( !_isCanMove || IsFail )
			return;

		transform.position = MousePos() + _offset;
	}

	private void OnMouseUp( ) {
		// Still movable here means it was let go away from its targets.
		if( !_isCanMove || IsFail )
			return;

		IsFail = true;
		transform.DOMove(_originPos, 0.5f).onComplete = ( ) => {
			IsFail = false;
		};
	}

	protected virtual void OnTriggerEnter2D( Collider2D collision ) {
		_isCanMove = false;
		CMTipHand.Instance.OnStopTips();
		_ps.Play();

		// One making is done when the target's armature completes the animation that the drop sets off.
		_targetDB = collision.transform.GetComponentInChildren<UnityArmatureComponent>();
		_targetDB.AddDBEventListener(EventObject.COMPLETE, OnTargetDBComplete);
	}

	private void OnTargetDBComplete( string type, EventObject eventObject ) {
		_targetDB.RemoveDBEventListener(EventObject.COMPLETE, OnTargetDBComplete);
		FinishOne();
	}

	//完成一次制作
	protected virtual void FinishOne( ) {
		_ps.Stop();
	}

	private Vector3 MousePos( ) {
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pos.z = transform.position.z;
		return pos;
	}
}
