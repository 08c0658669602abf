/*
 * Pulses a hint sprite until the first mouse press. OnTipsPlay fades the sprite in and starts a
 * scale loop between 108 and 90. OnClick, checked on every frame that isn't paused, fades it out
 * and stops the loop. Start hides the sprite at once and then calls OnTipsPlay, so it shows from
 * the first frame.
 */
using UnityEngine;
using DG.Tweening;
public class ModificationsHand : MonoBehaviour {
    
    [SerializeField] private LoopType _loop;
    [SerializeField] private Ease _ease = Ease.InOutBack;
    [SerializeField] private float _waittime;
    private GameObject _tips;
    private bool _tipsbool = false;
    private bool _onclickbool = false;
    private SpriteRenderer _sprite;
    private float _time;
    private bool _isplay = false;
    void Start()
    {
        _sprite = GetComponent<SpriteRenderer>();
        _sprite.material.DOFade(0,0.1f);
        _isplay = false;
        OnTipsPlay();
    }
    void Update()
    {
        if (Time.timeScale != 0 && _isplay)
        {
            OnClick();
        }
    }
    public void OnTipsPlay()
    {
        // OnTipsPlay can run before Start, while _sprite is still unset.
        if(_sprite == null)
        {
            _sprite = GetComponent<SpriteRenderer>();
        }
        _time = _waittime;
        _sprite.material.DOFade(1,1f);
        _onclickbool = true;
        _tipsbool = true;
        SetTips();
        _isplay = true;
    }
    private void OnClick()
    {
        if(_onclickbool)
            if(Input.GetMouseButtonDown(0))
            {
                _onclickbool = false;
                _tipsbool = false;
                _sprite.material.DOFade(0,1f);
            }
    }
    private void SetTips()
    {
        // Each cycle checks _tipsbool again, so after a click the current cycle finishes and the
        // loop ends.
        if(_tipsbool)
        {
            transform.DOScale(108, 0.3f).SetEase(_ease).onComplete =()=>
            {
                transform.DOScale(90,0.5f).SetEase(_ease).onComplete =() =>
                {
                    SetTips();
                };
            };
        }
    }
    
}
