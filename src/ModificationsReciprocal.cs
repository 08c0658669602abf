using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down on an Image. SetTime(n) shows _recs[n] down to _recs[1], one second apart, each
/// popping in from double size and fading. It then shows _recs[0], tells ModificationsManager to
/// start the next level and shakes the camera. Finally it hides itself and its parent's first
/// child, so _recs needs at least n+1 entries.
/// </summary>
public class ModificationsReciprocal : MonoBehaviour {

    private Image _reciprocal;
    private int _time;

    [SerializeField]
    private Sprite[] _recs;



    private void Start ()
    {
        // SetTime must run after this, or _reciprocal is still null.
        _reciprocal = GetComponent<Image>();
    }

    public void SetTime(int time)
    {
        VoiceManager.Instance.PlayVoices("三二一 开始");

        // The parent's first child stays shown for the whole countdown and is hidden again at the
        // end.
        transform.parent.GetChild(0).gameObject.SetActive(true);
        Debug.Log("倒数321"+ time);
        StartCoroutine(StartTime(time));
    }


    private IEnumerator StartTime(int time)
    {
        _time = time;

        while (_time>0)
        {
            //播放音效
            Singleton<AudioManager>.Instance.PlayEffect("咚", false);

            _reciprocal.DOFade(1, 0.1f);
            _reciprocal.transform.localScale = new Vector3(2,2,2);
            // With time = 3 the loop shows _recs[3], _recs[2] and _recs[1]; _recs[0] is shown
            // after the loop.
            _reciprocal.sprite = _recs[_time];
            _reciprocal.transform.DOScale(1, 0.3f).SetEase(Ease.OutBounce).onComplete = () =>
              {
                  _reciprocal.DOFade(0, 0.5f);
              };

            yield return new WaitForSeconds(1);

            _time--;
        }

        _reciprocal.transform.localScale = new Vector3(2, 2, 2);
        _reciprocal.sprite = _recs[0];


        //开始游戏
        ModificationsManager.Instance.NextLevel();

        Singleton<AudioManager>.Instance.PlayEffect("go",false);
        Camera.main.transform.DOPunchPosition(new Vector3(0.5f, 0.5f, 0.5f), 0.2f).onComplete =
            () => { 
                Camera.main.transform.position = new Vector3(0,0,-10);
            };

        _reciprocal.transform.DOScale(1, 0.2f).SetEase(Ease.OutBounce).onComplete =() => 
        {
            _reciprocal.transform.DOPunchScale(new Vector3(0.2f, 0.2f), 0.2f);
        } ; 

        _reciprocal.DOFade(1, 0.2f).onComplete = () =>
        {
            _reciprocal.DOFade(0.5f, 0.3f).onComplete = () => 
            {
                transform.parent.GetChild(0).gameObject.SetActive(false);
                gameObject.SetActive(false);
            };
        };

    }

















    private void Update()
    {

    }
}
