/*
 * Runs a shrinking image bar as a countdown. Update lowers _curProgress by Speed per second and
 * redraws the bar by cropping its sprite. In fail mode, set by SetProgress or SetPro(false),
 * reaching zero calls ModificationsManager.Fail. After SetPro(true), the rest of the bar drains at
 * double speed, and each 10 percent it passes calls AddMark. SetMaxPro refills and pauses the bar,
 * and ModificationsManager.Tips calls it for every level.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MddificationsNorPro : MonoBehaviour
{
    public static MddificationsNorPro Instance;
    public float MaxProgress;
    [SerializeField]private Image _img;
    private float _targetProgress;
    private float _curProgress;
    private bool _isStart = false;
    public float Speed = 5;
    private bool _isFail = true;
    private float _nextMark;
    private Sprite _proSprite;
    void Awake()
    {
        Instance = this;
    }
    
    void Start()
    {
        
    }

    void Update()
    {
        //设置宽度实现缩小  MaxProgress  _curProgress
        if (_isStart)
        {
            if (_curProgress > 0)
            {
                // At Speed 1 the bar counts real seconds, so a bar set to 5 empties in 5 seconds;
                // at Speed 2 it empties in half the time.
                _curProgress -= Time.deltaTime * Speed;
                _curProgress = _curProgress < 0 ? 0 : _curProgress;
                ResetTexture();
                if (!_isFail)
                {
                    //排除错误的情况后，进度条越小越多
                    if ((_curProgress / MaxProgress) * 100 < _nextMark)
                    {
                        _nextMark -= 10;
                        ModificationsManager.Instance.AddMark();
                    }
                }
            }
            else
            {
                _isStart = false;
                //失败UI
                if (_isFail)
                {
                    ModificationsManager.Instance.Fail();
                }
            }
        }
    }

    private void ResetTexture()
    {
        Texture2D texture = _img.sprite.texture;
        // Width follows the share of time left and is clamped to 1..texture width so the rect
        // stays valid. For example, 2.5 of 5 on a 400 pixel texture gives 200.
        float width =( texture.width * _curProgress)/MaxProgress;
        float height = texture.height;
        width = width <= 0 ? 1: width;
        width = width >= texture.width ? texture.width: width;
        // A new sprite is made each frame from the same texture, so the bar crops from the left
        // and keeps its original height; the one it replaces is destroyed.
        Destroy(_proSprite);
        _proSprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        _img.sprite = _proSprite;
        _img.SetNativeSize();
        
    }
    public void SetProgress(float progress)
    {
        Debug.Log("倒数时间为"+ progress);
        Speed = 1;
        MaxProgress = progress;
        _isStart = true;
        _isFail = true;
        _curProgress = progress;
    }

    public void SetPro(bool b)
    {
        if (b)
        {
            Speed = 2;
        }
        else
        {
            Speed = 1;
        }

        Debug.Log(Speed);
        // Passing false also stops the bar and puts it back in fail mode.
        _isStart = b;
        _isFail = !b;
        _nextMark = _curProgress / MaxProgress * 100 - 10;
    }

    
    public void SetMaxPro(float max)
    {
        MaxProgress = max;
        _curProgress = max;
        _isStart = false;
        ResetTexture();
    }
}
