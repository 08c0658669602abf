/*
 * Shows a tutorial panel sequence the first time levels 0, 5 and 9 (PlayerPrefs "PFLevelIndex")
 * open in a session. The static flags survive scene reloads, so a retried level skips its
 * tutorial. Child 0 is a backdrop shown alongside. Each mouse click slides the current panel off
 * and brings the next child in, until _index reaches maxIndex.
 */
using DG.Tweening;
using UnityEngine;

public class PFTipsUI : MonoBehaviour
{
    bool _isTipsUI;

    static bool Tips1;
    static bool Tips2;
    static bool Tips3;
    int _index;
    int maxIndex;

    [SerializeField]
    private Transform _tips;
    [SerializeField]
    private GameObject _playerTips;

    // Use this for initialization
    void Start()
    {
        // Level 0 uses children 1 to 3, level 5 child 4 only, and level 9 child 5 through the last
        // child.
        switch (PlayerPrefs.GetInt("PFLevelIndex"))
        {
            case 0:
                if (Tips1)
                    return;
                Tips1 = true;
                _index = 1;
                maxIndex = 4;
                // Loops 5 units right and back forever for as long as the object exists.
                _tips.DOLocalMoveX(_tips.localPosition.x + 5, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                SetTipsUI();
                VoiceManager.Instance.PlayVoices("拖动手指移动箱子");
                break;
            case 5:
                if (Tips2)
                    return;
                Tips2 = true;
                _index = 4;
                maxIndex = 5;
                SetTipsUI();
                VoiceManager.Instance.PlayVoices("跷跷板，物品掉落在跷跷板上可以产生不同的效果哦");
                break;
            case 9:
                if (Tips3)
                    return;
                Tips3 = true;
                _index = 5;
                maxIndex = transform.childCount;
                SetTipsUI();
                VoiceManager.Instance.PlayVoices("炸弹可以炸开旁边所有的物品");
                break;
            default:
                break;
        }
    }

    void SetTipsUI()
    {
        _playerTips.SetActive(true);
        transform.GetChild(0).gameObject.SetActive(true);
        _isTipsUI = true;
        transform.GetChild(_index).gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (!_isTipsUI)
            return;
        if (Input.GetMouseButtonDown(0))
        {
            Transform tips = transform.GetChild(_index);
            // The old panel is hidden only after it slides to x -2000, so the next can animate in
            // meanwhile.
            tips.DOLocalMoveX(-2000, 0.5f).OnComplete(() =>
             {
                 tips.gameObject.SetActive(false);
             });
            _index++;
            // Level 0 trace: clicks move _index 1→2 (voice), 2→3 (voice), 3→4, which reaches
            // maxIndex and closes the whole UI.
            if (_index >= maxIndex)
            {
                gameObject.SetActive(false);
                return;
            }
            // These indices fall only within level 0's range, so the voices play only there.
            if (_index == 2)
                VoiceManager.Instance.PlayVoices("双击箱子放到合适的位置");
            if (_index == 3)
                VoiceManager.Instance.PlayVoices("利用箱子和其他物体的掩护避开太阳伤害");
            transform.GetChild(_index).gameObject.SetActive(true);
            transform.GetChild(_index).DOLocalMoveX(0, 0.5f);

        }
    }
}
