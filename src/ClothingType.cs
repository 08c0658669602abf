/*
 * Drives a dress-up panel with three category buttons: a click slides that button's parent out,
 * drops the matching wardrobe into view and hides the others. A prompt voice plays the first time
 * each category is chosen. The _isWardrobe flag blocks new clicks until the current wardrobe's
 * drop tween finishes. EndClothes slides all buttons back, hides every wardrobe and removes this
 * component.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ClothingType : MonoBehaviour
{
    [SerializeField]
    private Button _clothes;
    /// <summary>
    /// Each _is* flag limits its category's prompt voice to the first click; the wardrobe still
    /// moves on every click.
    /// </summary>
    private bool _isClothes;

    [SerializeField]
    private Button _hat;
    private bool _isHat;

    [SerializeField]
    private Button _handpieces;
    private bool _isHandpieces;

    /// <summary>
    /// Indexed by category: 0 clothes, 1 hat, 2 handpieces, matching the values passed to
    /// MoveWardrobe and BtnType.
    /// </summary>
    [SerializeField]
    private Transform[] _wardrobe;

    private bool _isTips;

    /// <summary>
    /// Starts true so the first click is accepted; it is cleared while a wardrobe animates and set
    /// again in the drop tween's completion callback.
    /// </summary>
    private bool _isWardrobe = true;
    // Start is called before the first frame update
    void Start()
    {
        _clothes.onClick.AddListener(() =>
        {
            MoveWardrobe(0);

            if (_isClothes)
            {
                return;
            }
            _isClothes = true;
            VoiceManager.Instance.PlayVoices("选择一件上衣");
        });

        _hat.onClick.AddListener(() =>
        {
            MoveWardrobe(1);
            if (_isHat)
            {
                return;
            }
            _isHat = true;
            VoiceManager.Instance.PlayVoices("选择一个装饰");
        });

        _handpieces.onClick.AddListener(() =>
        {
            MoveWardrobe(2);
            if (_isHandpieces)
            {
                return;
            }
            _isHandpieces = true;
            VoiceManager.Instance.PlayVoices("选择一件下装");
        });
    }

    /// <summary>
    /// 结束设置
    /// </summary>
    public void EndClothes()
    {
        _clothes.transform.parent.DOLocalMoveX(0, 0.2f);
        _hat.transform.parent.DOLocalMoveX(0, 0.2f);
        _handpieces.transform.parent.DOLocalMoveX(0, 0.2f);
        // Type 3 matches none of indices 0 to 2, so with change 0 every wardrobe at those indices
        // shrinks or drops away.
        MoveOtherWardrobe(3, 0);
        Destroy(this);
    }


    /// <summary>
    /// 根据类型移动按钮
    /// </summary>
    /// <param name="type"></param>
    private void BtnType(int type)
    {
        switch (type)
        {
            case 0:
                MoveBtn(_clothes.transform);
                break;
            case 1:
                MoveBtn(_hat.transform);
                break;
            case 2:
                MoveBtn(_handpieces.transform);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 移动按钮
    /// </summary>
    /// <param name="btn"></param>
    private void MoveBtn(Transform btn)
    {
        _clothes.transform.parent.DOLocalMoveX(0, 0.2f);
        _hat.transform.parent.DOLocalMoveX(0, 0.2f);
        _handpieces.transform.parent.DOLocalMoveX(0, 0.2f);

        // All three parents were just sent back to x 0; the chosen one is then pushed 30 units
        // right with an overshooting ease.
        btn.parent.DOLocalMoveX(30, 0.4f).SetEase(Ease.InOutBack);
    }

    /// <summary>
    /// 移动衣柜
    /// </summary>
    /// <param name="type"></param>
    private void MoveWardrobe(int type)
    {
        if (!_isWardrobe)
        {
            return;
        }
        _isWardrobe = false;

        if (!_isTips)
        {
            _isTips = true;
            CMTipHand.Instance.OnStartTips2(new Vector3(-2.5f, -0.2f));
        }
        transform.parent.GetComponent<WorkClothes>().SetTips(type);

        transform.parent.GetComponent<WorkClothes>().MovePlayer(400);
        BtnType(type);

        // Change 0 animates the other wardrobes out first, so only the chosen one stays visible.
        MoveOtherWardrobe(type,0);

        _wardrobe[type].gameObject.SetActive(true);



        // On completion the others are deactivated and parked at y 1000, and the gate reopens;
        // until then every category click returns early.
        _wardrobe[type].DOLocalMoveY(-30, 0.5f).SetEase(Ease.InOutBack).onComplete = () =>
        {
            Singleton<AudioManager>.Instance.PlayEffect("打开盖子");
            MoveOtherWardrobe(type,1000);
            _isWardrobe = true;
        };

        // Squashes to 1.1 by 0.95 over 0.4 s, then restores full scale over 0.3 s.
        _wardrobe[type].DOScale(new Vector3(1.1f, 0.95f, 1), 0.4f).onComplete = () =>
        {
            _wardrobe[type].DOScale(Vector3.one, 0.3f);
        };
    }

    private void MoveOtherWardrobe(int type, int change)
    {
        for (int i = 0; i < _wardrobe.Length; i++)
        {
            if (i != type)
            {
                if (change == 0)
                {
                    // The int overload of Random.Range excludes the upper bound, so this is 0 or 1
                    // with even odds: shrink to zero scale, or slide down to y -1000.
                    if (Random.Range(0,2)==1)
                    {
                        _wardrobe[i].DOScale(change, 0.4f);
                    }
                    else
                    {
                        _wardrobe[i].DOLocalMoveY(-1000, 0.3f);
                    }
                }
                else
                {
                    _wardrobe[i].gameObject.SetActive(false);
                    _wardrobe[i].DOLocalMoveY(change, 0.1f);

                } 
            }
        }
    }
}
