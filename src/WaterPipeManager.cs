/*
 * Sequences the pipe levels as a scene singleton set in Awake. Start opens the mask by scaling its
 * Y to 0; NextLevel cheers, closes the mask, hides the current level and then either finishes the
 * game after the last level or shows the next level's number and reopens the mask on it. SetTips
 * slides the tip marker 3 units right on the first call and destroys it on the second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WaterPipeManager : MonoBehaviour
{

    public static WaterPipeManager Instance;
    [SerializeField]
    private GameObject[] _levels;
    [SerializeField]
    private Transform _mask;
    private WaterPipeUI _ui;
    /// <summary>
    /// Index into _levels; reaching _levels.Length means every level is done.
    /// </summary>
    private int _levelIndex;
    [SerializeField]
    private Transform _tips;
    private bool _isTips;

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        _ui = GameObject.Find("Canvas").GetComponent<WaterPipeUI>();
        _mask.DOScaleY(0, 1);
    }

    public void NextLevel()
    {
        VoiceManager.Instance.PlayVoices("太棒啦");
        Singleton<AudioManager>.Instance.PlayEffect("闪亮5");
        GameObject.Find("胜利特效").GetComponent<ParticleSystem>().Play();

        _mask.DOScaleY(1.5f, 1).onComplete=()=> {
            _levels[_levelIndex].SetActive(false);
            _levelIndex++;
            if (_levelIndex == _levels.Length)
            {
                VoiceManager.Instance.PlayVoices("谢谢你帮忙修复水管");
                GameObject.Find("胜利特效").GetComponent<ParticleSystem>().Play();
                SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(4.0f, () => {
                    // Only a saved value of exactly 3 is raised to 4; game over is sent either way
                    // after the 4 s wait.
                    if (PlayerPrefs.GetInt("LevelSelection") == 3)
                    {
                        PlayerPrefs.SetInt("LevelSelection", 4);
                    }
                    MessageCenter.DispatchMessage("PLAY_GAMEOVER_ANIM", null);
                   
                });
            }
            else
            {
                _ui.SetlevelUI(_levelIndex);
                _mask.DOScaleY(0, 1);
                _levels[_levelIndex].SetActive(true);
            }
        };
    }

    public void SetTips()
    {
        if(_isTips)
        {
            Destroy(_tips.gameObject);
            return;
        }
        _isTips = true;
        _tips.DOMoveX(_tips.position.x + 3, 0.5f);
    }
    void Update()
    {

    }
}
