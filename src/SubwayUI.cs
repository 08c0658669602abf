/*
 * Controls the subway ticket scene. Start picks the character from the static OccupationName,
 * fades the mask, moves the character aside and wires every map button. Choosing the station equal
 * to OccupationName locks the map and shows how many notes are needed, then brings in the
 * banknote. AddMoneyCount counts the inserted notes and, at the required number, drops two tokens.
 * PackUpMoney counts four collections before it loads the next scene. IsFolding is static and
 * tells PaperMoney whether the first-time prompt has already run.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Transform = UnityEngine.Transform;

/// <summary>
/// 地铁界面控制类
/// </summary>
public class SubwayUI : MonoBehaviour {

	/// <summary>
	/// Set after the first banknote prompt and cleared just before the next scene loads. Being
	/// static, it keeps its value across scene loads.
	/// </summary>
	public static bool	  IsFolding;

	//选择的制定职业玩家
	private int				   _playerIndex;
	[SerializeField]
	private GameObject[]		_player;
	private UnityArmatureComponent _playerDB;

	//遮罩
	[SerializeField]
	private Image _mask;

	//地铁线路
	private Button[]	_occupation;
	[SerializeField]
	private Transform	_map;//地铁地图
	private string		_mapName;//地铁线路名
	/// <summary>
	/// Set when a station is clicked: 3 for "学校" and 2 otherwise.
	/// </summary>
	private int			_maxMoneyCount;	   //最大纸币数

	//纸币
	[SerializeField]
	private GameObject _paperMoneyTips;
	[SerializeField]
	private Transform  _paperMoney;
	private SubwayMoneyEntrance _sme;

	//硬币
	private SubwayTicketCounter[] _stc;

	//提示框
	[SerializeField]
	private GameObject _tips;
	[SerializeField]
	private Image	   _isChinese;

	//特效
	[SerializeField]
	private ParticleSystem[] _texiao;

	/// <summary>
	/// Counts PackUpMoney calls.
	/// </summary>
	private int _index;

	/// <summary>
	/// Counts AddMoneyCount calls.
	/// </summary>
	private int _moneyCount;

	/// <summary>
	/// Cleared after a correct choice, so the map ignores clicks from then on. Wrong choices leave
	/// it set.
	/// </summary>
	private bool _isOnClick = true;   //地铁线路

	//纸币的职业名
	public static string OccupationName = "服装";

	private void Start( ) {

		_isChinese.sprite = LanguageLocalization.GetSprite(_isChinese.name);
		_isChinese.SetNativeSize();

		//选择职业
		switch( OccupationName ) {
			case "蛋糕":
				_playerIndex = 0;
				break;
			case "水管":
				_playerIndex = 1;
				break;
			case "学校":
				_playerIndex = 2;
				break;
		}

		// _player needs at least three entries for the "学校" case.
		_player[_playerIndex].SetActive(true);
		_playerDB = _player[_playerIndex].GetComponentInChildren<UnityArmatureComponent>();
		_playerDB.animation.Play("Idle", 1);
		// The listener is never removed, so after every single-play animation, including Happy1
		// and Shake, OnIdle switches back to a looping Idle.
		_playerDB.AddDBEventListener(EventObject.COMPLETE, OnIdle);

		//淡入消失
		_mask.DOFade(0, 1).onComplete = ( ) => {
			_mask.gameObject.SetActive(false);
			//玩家移动
			_player[_playerIndex].transform.DOScale(0.5f, 1);
			_player[_playerIndex].transform.DOLocalMove(new Vector2(-750, -300), 1).onComplete = ( ) => {
				_tips.SetActive(true);
				VoiceManager.Instance.PlayVoices("选择一个目的地");
			};
		};

		//环形地铁图
		_occupation = _map.GetComponentsInChildren<Button>();
		//给每个按钮添加点击事件
		for( int i = 0 ; i < _occupation.Length ; i++ ) {
			// Each button sends its own GameObject to OnMapBtnClick, which reads the station from
			// its LevelBtnItem.
			EventTriggerListener.Get(_occupation[i].gameObject).onClick = OnMapBtnClick;
		}

		_sme = transform.GetComponentInChildren<SubwayMoneyEntrance>();
		// AddMoneyCount uses entries 0 and 1, so at least two counters must be children.
		_stc = transform.GetComponentsInChildren<SubwayTicketCounter>();
	}

	private void OnIdle( string type, DragonBones.EventObject eventObject ) {
		_playerDB.animation.Play("Idle", 0);
	}

	private void OnMapBtnClick( GameObject go ) {
		if( !_isOnClick )
			return;

		_mapName = go.GetComponent<LevelBtnItem>().SceneName;

		_tips.SetActive(false);

		//判断线路
		if( _mapName == "学校" ) {
			_maxMoneyCount = 3;
		}
		else {
			_maxMoneyCount = 2;
		}

		Debug.Log(_mapName);

		//判断职业线 与线路是否匹配
		if( OccupationName == _mapName ) {
			Singleton<AudioManager>.Instance.PlayEffect("闪亮5");
			Debug.Log("选择正确");
			_playerDB.animation.Play("Happy1", 1);

			//给请求的目标添加特效
			_texiao[0].transform.SetParent(go.transform);
			_texiao[0].transform.localPosition = Vector3.zero;
			_texiao[0].Play();

			_isOnClick = false;
			PaperMoneyTips();
		}
		else {
			Singleton<AudioManager>.Instance.PlayEffect("时间到");
			_texiao[1].transform.SetParent(go.transform);
			_texiao[1].transform.localPosition = Vector3.zero;
			_texiao[1].Play();
			_playerDB.animation.Play("Shake", 1);
			//地铁图移动
			_map.parent.DOPunchPosition(new Vector3(5, 5, 0), 1, 10).onComplete = ( ) => {
				_map.parent.DOLocalMove(new Vector2(-200, 85), 0.2f);
			};
			Debug.Log("选择错误");
		}
	}

	//打包纸币
	public void PackUpMoney( ) {
		_index++;
		_playerDB.animation.Play("Happy1", 1);

		// The fourth call plays the win effect. After 2 s it clears IsFolding, stops every
		// coroutine on WaitToDoSomething so pending callbacks are dropped, and loads the next
		// scene.
		if( _index >= 4 ) {
			Singleton<AudioManager>.Instance.PlayEffect("闪亮5");
			GameObject.Find("胜利特效").GetComponent<ParticleSystem>().Play();
			SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(2, ( ) => {
				IsFolding = false;
				SingletonMono<WaitToDoSomething>.Instance.StopAllCoroutines();
				SceneManager.LoadScene("3检票");
			});
		}
	}

	public void AddMoneyCount( ) {
		_moneyCount++;
		_playerDB.animation.Play("Happy1", 1);
		// For "学校" this is reached on the third note, and on the second for any other station.
		if( _moneyCount >= _maxMoneyCount ) {
			VoiceManager.Instance.PlayVoices("购买成功");
			_sme.EndDB();
			_paperMoney.gameObject.SetActive(false);
			_paperMoney.GetComponent<SubwayMoney>().DesIron();
			var clip = VoiceManager.Instance.PlayVoices("点击地铁票收好地铁票");

			_stc[0].PlayDropToken();
			// The second token drops 2 s after the returned voice clip ends.
			SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(clip.length + 2, ( ) => {
				_stc[1].PlayDropToken();
				VoiceManager.Instance.PlayVoices("点击硬币收好硬币");
			});
		}
	}

	public void PaperMoney( ) {
		// The first-time branch checks IsFolding when the move finishes. The branch below checks
		// it at call time, so a first call runs only the first-time branch.
		_paperMoney.DOLocalMoveY(0, 0.5f).onComplete = ( ) => {
			if( !IsFolding ) {
				VoiceManager.Instance.PlayVoices(_maxMoneyCount == 3 ? "需要投入三张纸币" : "需要投入两张纸币", "拖动纸币到进钞口");
				// Redirects a running hint loop from the note to the money entrance.
				CMTipHand.Instance.ModifyPos(_paperMoney.position, _sme.transform.position);
				SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(1, ( ) => {
					_tips.SetActive(true);
				});
				IsFolding = true;
			}
		};

		if( IsFolding ) {
			SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(1.1f, ( ) => {
				_tips.SetActive(true);
			});
			_paperMoney.GetComponent<SubwayMoney>().SetFolding();
		}
	}

	//纸币提示
	private void PaperMoneyTips( ) {
		_paperMoneyTips.SetActive(true);
		// The image named "遮罩" fades to half opacity and the rest fade to full.
		var pmt = _paperMoneyTips.GetComponentsInChildren<Image>();
		for( int i = 0 ; i < pmt.Length ; i++ ) {
			if( pmt[i].name == "遮罩" ) {
				pmt[i].DOFade(0.5f, 1);
			}
			else {
				pmt[i].DOFade(1, 1);
			}
		}
		var pmtText = _paperMoneyTips.GetComponentInChildren<Text>();
		pmtText.DOFade(1, 1);
		// Shows "x 2" or "x 3".
		pmtText.text = "x " + _maxMoneyCount;

		// After 2 s everything fades out over 1 s. When the text fade ends, the entrance animates,
		// the panel hides and PaperMoney brings in the note.
		SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(2, ( ) => {
			for( int i = 0 ; i < pmt.Length ; i++ ) {
				pmt[i].DOFade(0, 1);
			}

			pmtText.DOFade(0, 1).onComplete = ( ) => {
				_sme.PlayDB();
				_paperMoneyTips.SetActive(false);
				PaperMoney();
			};
		});
	}
}
