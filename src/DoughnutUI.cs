/*
 * Drives the doughnut level's two button panels: Start wires the colour and candy buttons, slides
 * the colour panel in and plays a prompt. A colour click starts the brush in DoughnutManager,
 * which calls SetDecorate to swap in the candy panel; a candy click starts the sprinkle, and
 * DoughnutManager later calls SetColor to swap back and clear both click guards for the next
 * doughnut.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DoughnutUI : MonoBehaviour
{
    [SerializeField]
    private Button[] _colorBtns;
    [SerializeField]
    private Button[] _candyBtns;
    [SerializeField]
    private Transform _color;
    [SerializeField]
    private Transform _decorate;
    /// <summary>
    /// The candy prompt voice and _tips show only the first time the candy panel arrives.
    /// </summary>
    private bool _isVoice = true;
    /// <summary>
    /// Cleared by a candy click and set again only at the end of SetColor, so one sprinkle runs per
    /// doughnut.
    /// </summary>
    private bool _isClick = true;
    /// <summary>
    /// Non-empty from a colour click until SetColor clears it, which blocks a second colour choice
    /// on the same doughnut.
    /// </summary>
    private string _colorName;
    [SerializeField]
    private GameObject _tips;
    void Start()
    {
        for (int i = 0; i < _colorBtns.Length; i++)
        {
            EventTriggerListener.Get(_colorBtns[i].gameObject).onClick = OnDoughnutClick;
        }

        for (int i = 0; i < _candyBtns.Length; i++)
        {
            EventTriggerListener.Get(_candyBtns[i].gameObject).onClick = OnCandyClick;
        }
        _color.DOLocalMoveY(0, 0.5f).SetEase(Ease.Linear).onComplete = () =>
        {
            VoiceManager.Instance.PlayVoices("点击选择你喜欢的口味");
        };
    }

    public void SetColor()
    {
        _decorate.DOLocalMoveY(-1520, 1).SetEase(Ease.Linear).onComplete = () =>
        {
            //将界面放在Y轴最上方 然后在下来
            _decorate.localPosition += new Vector3(0, 3000, 0);
            _color.DOLocalMoveY(0, 1).SetEase(Ease.Linear).onComplete = () =>
            {
                _colorName = null;
                //可以重新点击选择颜色
                _isClick = true;  
            };
        };
    }

    public void SetDecorate()
    {
        _decorate.gameObject.SetActive(true);
        _decorate.DOLocalMoveY(0, 0.5f).SetEase(Ease.Linear).onComplete = () =>
        {
            if (_isVoice)
            {
                _tips.SetActive(true);
                _isVoice = false;
                VoiceManager.Instance.PlayVoices("点击加上你喜欢的糖果");
            }
        };
        _color.DOLocalMoveY(-1520, 0.5f).SetEase(Ease.Linear).onComplete = () =>
        {
            //将界面放在Y轴最上方
            _color.localPosition += new Vector3(0, 3000, 0);
        };
    }

    void OnCandyClick(GameObject go)
    {
        if (!_isClick)
        {
            return;
        }
        _isClick = false;
        Singleton<AudioManager>.Instance.PlayEffect("撒落");
        // SceneName on the button's LevelBtnItem selects the jar: 糖罐1 to 糖罐3 map to candy index 0
        // to 2, and any other name sprinkles nothing.
        switch (go.GetComponent<LevelBtnItem>().SceneName)
        {
            case "糖罐1":
                DoughnutManager.Instance.SprinkleCandy(0);
                break;
            case "糖罐2":
                DoughnutManager.Instance.SprinkleCandy(1);
                break;
            case "糖罐3":
                DoughnutManager.Instance.SprinkleCandy(2);

                break;
            default:
                break;
        }
        _tips.SetActive(false);
    }


    void OnDoughnutClick(GameObject go)
    {
        if (!string.IsNullOrEmpty(_colorName))
        {
            return;
        }
        Singleton<AudioManager>.Instance.PlayEffect("摩擦");
        _colorName = go.GetComponent<LevelBtnItem>().SceneName;
        DoughnutManager.Instance.PlayBrushAnim(_colorName);
        _tips.SetActive(false);
    }
    void Update()
    {
        
    }

}
