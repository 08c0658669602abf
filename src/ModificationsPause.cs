/*
 * Pause menu. The pause button slides this panel up, then shows a dimming mask, slides the list
 * in, and only then freezes time. Continue and return set time back to 1 before reversing the
 * slides. Return loads the "关卡选择" scene once its slides finish, and SetTimeScaleBool(false) keeps
 * a later pause from freezing time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ModificationsPause : MonoBehaviour {

    private Button _pausebtn;
    [SerializeField]
    private Image[] _images;
    [SerializeField]
    private Button _continuebtn;
    [SerializeField]
    private Button _returnbtn;

    [SerializeField]
    private GameObject _modi;
    private bool _timescale = true;



    private void Start ()
    {
        // The pause button is found by its child's name, so renaming that object breaks Start.
        _pausebtn = transform.Find("暂停按钮").GetComponent<Button>();
        _pausebtn.onClick.AddListener(OnPause);

        //_images[0]  遮罩    _images[1] 列表
        _continuebtn.onClick.AddListener(OnContinue);

        _returnbtn.onClick.AddListener(OnReturn);

    }

    private void OnReturn()
    {
        // Time is restored first because these tweens run on scaled time and would not advance
        // while it is 0.
        Time.timeScale = 1;

        _images[1].transform.DOLocalMoveX(-1500, 0.2f).onComplete = () =>
        {
            _images[0].DOFade(0, 0.2f);
            transform.DOLocalMoveY(0, 0.2f).onComplete = ()=> 
            {
                _images[0].gameObject.SetActive(false);

                SingletonNormal<SceneMgr>.Instance.LoadNextScene("关卡选择");
            };
        };
    }

    /// <summary>
    /// 继续game
    /// </summary>
    private void OnContinue()
    {
        _modi.SetActive(true);

        Time.timeScale = 1;
        _images[0].gameObject.SetActive(false);
        _images[1].transform.DOLocalMoveX(-2000, 0.2f).onComplete = () =>
        {
            transform.DOLocalMoveY(0, 0.2f).onComplete = ()=> 
            {
                _images[0].DOFade(0, 0.2f);

            };
        };
    }


    /// <summary>
    /// 暂停game
    /// </summary>
    private void OnPause()
    {
        // _modi is hidden during the pause and shown again by OnContinue.
        _modi.SetActive(false);

        transform.DOLocalMoveY(370, 0.2f).onComplete = () =>
        {
            _images[0].gameObject.SetActive(true);
            _images[0].DOFade(0.7f, 0.2f);
            _images[1].transform.DOLocalMoveX(0, 0.2f).onComplete = () =>
            {
                // After SetTimeScaleBool(false) the menu still opens, but play is not frozen.
                if(!_timescale)
                    return;

                Time.timeScale = 0;
            };


        };
    }

    public void SetTimeScaleBool(bool b)
    {
        _timescale = b;

        OnContinue();
    }
}
