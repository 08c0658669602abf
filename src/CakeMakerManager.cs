/*
 * Sequences the doughnut-making scene through its singleton Instance. Ingredients call PutFood
 * until the mixer appears. The mixer calls MakeShapes, the piping gun calls PutFry, the grinder
 * calls MakeFry and the fryer calls ProductionCompleted, which loads the next scene.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 蛋糕的管理器
/// </summary>
public class CakeMakerManager : MonoBehaviour {

	public static CakeMakerManager Instance;

	//下压工具
	[SerializeField]
	private Transform _hand;
	//搅拌器
	[SerializeField]
	private GameObject _stirrer;
	//裱花枪
	[SerializeField]
	private GameObject _makeShapes;

	//油炸炉
	[SerializeField]
	private GameObject _makeFry;
	/// <summary>
	/// Counts PutFood calls, including the first one made by CakeMakerUI.
	/// </summary>
	private int		   _foodCount;

	private void Awake( ) {
		Instance = this;
	}

	private void Start( ) {
	}

	public void PutFood( ) {
		_foodCount++;

		// The call from CakeMakerUI makes the count 1, so the count reaches 5 after four
		// ingredients have finished.
		if( _foodCount >= 5 ) {
			_stirrer.SetActive(true);
		}
		else {
			HandUpMove();
		}
	}

	//下压工具上升
	public void HandUpMove( ) {
		// Child 0 of the tool is the next ingredient, because each earlier ingredient reparented
		// itself away on its first press.
		_hand.GetChild(0).gameObject.SetActive(true);
		_hand.DOMoveY(-3, 0.5f).onComplete = ( ) => {
			_hand.GetChild(0).GetComponent<CMFoodIngredients>().SetOriginPos();
		};
	}

	//下压工具下降
	public void HandDownMove( ) {
		_hand.DOMoveY(-15, 0.5f);
	}


	//制作装饰
	public void MakeShapes( ) {
		// Moves the mixer's parent to x -1.5 while the piping-gun container slides to x 0.5.
		_stirrer.transform.parent.DOMoveX(-1.5f, 0.5f);
		_makeShapes.SetActive(true);
		_makeShapes.transform.DOMoveX(0.5f, 0.5f).onComplete = ( ) => {
			_makeShapes.transform.GetComponentInChildren<CMGarnishGun>().StartGarnishGun();
		};
	}

	//油炸
	public void PutFry( ) {
		// The mixer's parent slides off to x -17 before the fryer appears and drops to y 0.
		_stirrer.transform.parent.DOMoveX(-17, 0.5f).onComplete = ( ) => {
			_makeFry.SetActive(true);
			_makeFry.transform.DOMoveY(0, 0.5f).onComplete = ( ) => {
				// The grinder is looked up under the piping-gun container, and its OnStart runs
				// after the fryer lands.
				_makeShapes.transform.GetComponentInChildren<CMGrindingApparatus>().OnStart();
			};
		};
	}

	public void MakeFry( ) {
		_makeFry.GetComponent<CMFry>().StartFry();
	}

	//制作完成
	public void ProductionCompleted( ) {
		Singleton<AudioManager>.Instance.PlayEffect("闪亮5");
		GameObject.Find("胜利特效").GetComponent<ParticleSystem>().Play();

		// After 5 seconds it stops the machine sound started by the fryer switch and loads the
		// next scene.
		SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(5, ( ) => {
			Singleton<AudioManager>.Instance.StopEffect("机械1");
			SingletonNormal<SceneMgr>.Instance.LoadNextScene("装饰甜甜圈");
		});
	}
}
