/*
 * Controls the grinder that is dropped onto the fryer. Start keeps its collider off until OnStart,
 * which is called from CakeMakerManager.PutFry and arms the drag and hint. On contact, two delayed
 * callbacks run: the cube break-up effect starts 0.7 s before the target animation. FinishOne
 * fades the sprite out and then hands over to CakeMakerManager.MakeFry.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;

/// <summary>
/// 研磨器的控制类
/// </summary>
public class CMGrindingApparatus : ItemCtrlBase {

	//骨骼动画的延迟时间
	[SerializeField]
	private float						_targetDBTime;
	private UnityArmatureComponent		_targetDB;

	protected override void Start( ) {
		base.Start();
		_targetDB = Targets[0].GetComponentInChildren<UnityArmatureComponent>();
		GetComponent<BoxCollider2D>().enabled = false;
	}

	public void OnStart( ) {
		VoiceManager.Instance.PlayVoices("把甜甜圈放到机器里面");
		GetComponent<BoxCollider2D>().enabled = true;
		CMTipHand.Instance.OnStartTips(transform.position, Targets[0].transform.position);
		_originPos = transform.position;
	}

	protected override void OnTriggerEnter2D( Collider2D collision ) {
		base.OnTriggerEnter2D(collision);
		// The target animation starts after _targetDBTime seconds.
		SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(_targetDBTime, ( ) => {
			_targetDB.animation.Play(TargetDBName, 1);
		});

		//制作研磨器四个方块
		SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(_targetDBTime - 0.7f, ( ) => {
			Singleton<AudioManager>.Instance.PlayEffect(AudioEffect);

			// The object needs at least four children, which are the four cubes.
			for( int i = 0 ; i < 4 ; i++ ) {
				var trans = transform.GetChild(i);
				// Each cube gets a random end Y between -1.2 and -0.4. The fall takes -endY
				// seconds, so a cube ending at -0.8 falls for 0.8 s and lower cubes fall longer.
				float endY = Random.Range(-0.4f, -1.2f);
				trans.DOMoveY(endY, -endY).onComplete = ( ) => {
					trans.GetComponentInChildren<MeshRenderer>().material.DOFade(0, 0.5f);
				};
			}
		});
	}

	//完成一次制作
	protected override void FinishOne( ) {
		base.FinishOne();
		GetComponent<SpriteRenderer>().DOFade(0, 0.5f).onComplete = ( ) => {
			// MakeFry runs before the object is deactivated, and only after the fade ends.
			CakeMakerManager.Instance.MakeFry();
			gameObject.SetActive(false);
		};
	}
}
