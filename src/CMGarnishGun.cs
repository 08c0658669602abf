/*
 * Drives the piping gun that fills four moulds. StartGarnishGun drops the gun to y 0 and then
 * calls PlayAbsorb. PlayAbsorb disables the collider while "Absorb" plays, then re-enables it and
 * points the hint hand at the moulds. Each trigger is accepted once per fill, switches the hit
 * mould's collider off and plays the gun and mould animations. FinishOne either sends the gun back
 * to refill or, after the fourth fill, calls PutFry and lifts the gun away.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;

/// <summary>
/// 装饰与馅料的结合
/// </summary>
public class CMGarnishGun : ItemCtrlBase {

	public string GarnishGunDBName;

	//骨骼动画的延迟时间
	[SerializeField]
	private float						_targetDBTime;
	private UnityArmatureComponent		_targetDB;
	private int							_targetIndex;

	private UnityArmatureComponent		_garnishGunDB;
	/// <summary>
	/// Makes the drag voice prompt play only after the first absorb.
	/// </summary>
	private bool						isAbsorb;

	/// <summary>
	/// Gates OnTriggerEnter2D to a single contact per fill. PlayAbsorb sets it again.
	/// </summary>
	private bool isTrigger = true;

	protected override void Start( ) {
		base.Start();
		_garnishGunDB = transform.GetComponentInChildren<UnityArmatureComponent>();
	}

	public void StartGarnishGun( ) {
		transform.DOMoveY(0, 0.5f).SetEase(Ease.InOutBack).onComplete = ( ) => {
			PlayAbsorb();
		};
	}

	private void PlayAbsorb( ) {
		isTrigger = true;
		GetComponent<BoxCollider2D>().enabled = false;
		_garnishGunDB.animation.Play("Absorb", 1);
		Singleton<AudioManager>.Instance.PlayEffect("吸水");

		// Waits one full play of "Absorb", which is the state just started, before the gun can be
		// dragged.
		SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(_garnishGunDB.animation.lastAnimationState.totalTime, ( ) => {
			GetComponent<BoxCollider2D>().enabled = true;
			SetOriginPos();
			Singleton<AudioManager>.Instance.StopEffect("吸水");

			if( isAbsorb )
				return;

			isAbsorb = true;
			VoiceManager.Instance.PlayVoices("拖动裱花枪往模具加入面酱");
		});
	}

	private void SetOriginPos( ) {
		// The hint points at the parent of the first target rather than the target itself.
		CMTipHand.Instance.OnStartTips(transform.position, Targets[0].transform.parent.position);
		_originPos = transform.position;
	}

	protected override void OnTriggerEnter2D( Collider2D collision ) {
		if( !isTrigger )
			return;

		isTrigger = false;
		base.OnTriggerEnter2D(collision);
		// Turning off the hit mould's collider stops the same mould from being filled twice.
		collision.enabled = false;

		// Taken from the collided object, so the delayed play below animates the mould that was
		// just hit.
		_targetDB = collision.transform.GetComponentInChildren<UnityArmatureComponent>();
		_garnishGunDB.animation.Play(GarnishGunDBName, 1);

		Singleton<AudioManager>.Instance.PlayEffect(AudioEffect);
		SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(_targetDBTime, ( ) => {
			_targetDB.animation.Play(TargetDBName, 1);
		});
		_targetIndex++;
	}

	//完成一次制作
	protected override void FinishOne( ) {
		// _targetIndex starts at 0 and rises once per accepted contact, so the fourth fill reaches
		// 4 and ends this step.
		if( _targetIndex >= 4 ) {
			CakeMakerManager.Instance.PutFry();

			//上升
			transform.DOMoveY(10, 0.5f).SetEase(Ease.InOutBack);
		}
		else {
			_ps.Stop();

			// IsFail is cleared only once the gun is back at _originPos.
			transform.DOMove(_originPos, 0.5f).onComplete = ( ) => {
				IsFail = false;
			};

			_isCanMove = true;
			PlayAbsorb();
		}
	}
}
