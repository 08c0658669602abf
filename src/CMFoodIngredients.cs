/*
 * Handles a draggable ingredient that the press tool brings in and that is dropped onto its first
 * target. The tool's lift calls SetOriginPos, which starts the hint hand and records where the
 * ingredient returns to. The first press pulls the ingredient off the tool and sends the tool
 * down. A trigger contact plays this ingredient's animation and, after a delay, the target's.
 * FinishOne hides the ingredient and reports to CakeMakerManager.PutFood, which counts the
 * ingredients.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;

/// <summary>
/// 食物的主原料配合
/// </summary>
public class CMFoodIngredients : ItemCtrlBase {

	//最终的食物骨骼动画
	public string FoodDBName;
	public string VoiceName;

	//骨骼动画的延迟时间
	[SerializeField]
	private float						_targetDBTime;
	private UnityArmatureComponent		_targetDB;
	private UnityArmatureComponent		_foodDB;

	/// <summary>
	/// True until the first press, so the reparenting and HandDownMove run once per ingredient.
	/// </summary>
	private bool _isSetParent = true;

	protected override void Start( ) {
		VoiceManager.Instance.PlayVoices(VoiceName);
		base.Start();
		// Targets must have at least one entry, and its armature is used by the delayed play in
		// OnTriggerEnter2D.
		_targetDB = Targets[0].GetComponentInChildren<UnityArmatureComponent>();

		if( !string.IsNullOrEmpty(FoodDBName) ) {
			// Fetched only when FoodDBName is set, so every other use of _foodDB checks the same
			// condition.
			_foodDB = transform.GetComponentInChildren<UnityArmatureComponent>();
		}
	}

	public void SetOriginPos( ) {
		CMTipHand.Instance.OnStartTips(transform.position, Targets[0].transform.position);
		_originPos =transform.position;
	}

	protected override void OnMouseDown( ) {
		base.OnMouseDown();

		if( !_isSetParent )
			return;

		_isSetParent = false;

		// Moves the ingredient from the tool to the tool's parent so that HandDownMove no longer
		// carries it. This also leaves the next ingredient as the tool's child 0 for the next
		// HandUpMove.
		transform.SetParent(transform.parent.parent);
		CakeMakerManager.Instance.HandDownMove();
	}

	protected override void OnTriggerEnter2D( Collider2D collision ) {
		base.OnTriggerEnter2D(collision);

		if( !string.IsNullOrEmpty(FoodDBName) ) {
			_foodDB.animation.Play(FoodDBName, 1);
		}

		// The target animation and its sound start _targetDBTime seconds after contact.
		SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(_targetDBTime, ( ) => {
			Singleton<AudioManager>.Instance.PlayEffect(AudioEffect);
			_targetDB.animation.Play(TargetDBName, 1);
		});
	}

	//完成一次制作
	protected override void FinishOne( ) {
		base.FinishOne();
		gameObject.SetActive(false);
		CakeMakerManager.Instance.PutFood();

		if( !string.IsNullOrEmpty(FoodDBName) ) {
			// Puts the food armature back on its "Static" animation after the object has been
			// hidden.
			_foodDB.animation.Play("Static", 1);
		}
	}
}
