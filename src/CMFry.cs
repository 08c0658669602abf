/*
 * Handles the fryer switch. StartFry arms it with a voice prompt, the hint hand and the collider,
 * and the first click disarms it and starts the CMFriedFurnace child.
 */
using UnityEngine;

/// <summary>
/// 油炸球形结构体的管理器
/// </summary>
public class CMFry : MonoBehaviour {

	//判断能不能点击加载开关
	private bool _isOnMouse;

	public void StartFry( ) {
		VoiceManager.Instance.PlayVoices("点击开关开始油炸");
		// The hand starts at pos-(1,-1), and OnStartTips adds (1,-1) back, so it presses in place
		// at 1.5 right and 2.3 up from this object.
		Vector2 pos = transform.position + new Vector3(1.5f, 2.3f, 0);
		CMTipHand.Instance.OnStartTips(pos - new Vector2(1, -1), pos);
		_isOnMouse = true;
		GetComponent<CircleCollider2D>().enabled = true;
	}

	private void OnMouseDown( ) {
		// Clicks before StartFry, or after the first accepted click, are ignored.
		if( !_isOnMouse )
			return;

		_isOnMouse = false;
		Singleton<AudioManager>.Instance.PlayEffect("机械1");
		CMTipHand.Instance.OnStopTips();
		GetComponent<CircleCollider2D>().enabled = false;
		transform.GetComponentInChildren<CMFriedFurnace>().PlayDB();
	}
}
