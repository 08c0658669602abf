/*
 * Builds the level map. It reads saved progress from the LevelSelection key, plays the route
 * animation for that progress and enables each unlocked button through a click listener. It then
 * scrolls the map to the newest button. A click stores the target scene, plays the button's Click
 * animation and loads the scene when that animation completes.
 */
using DG.Tweening;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelection : MonoBehaviour
{
    private Button[] _btns;

    private string _sceneName;

    private UnityArmatureComponent _btnDB;

    [SerializeField] private UnityEngine.Transform[] _cloud;

    [SerializeField]
    private UnityArmatureComponent _routeDB;


    [SerializeField]
    private UnityEngine.Transform _all;


    // Start is called before the first frame update
    void Start()
    {
        Singleton<AudioManager>.Instance.PlayBGM("BGM1");

        GetAllBtn();

        for (int i = 0; i < _cloud.Length; i++)
        {
            _cloud[i].DOLocalMoveX(_cloud[i].localPosition.x + 50, Random.Range(4, 7)).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void OnClickError()
    {
        Singleton<AudioManager>.Instance.PlayEffect("咚1");
    }
    private void GetAllBtn()
    {
        // Progress defaults to 0; with progress 2 the route plays Unlock3.
        _routeDB.animation.Play("Unlock" + (PlayerPrefs.GetInt("LevelSelection") + 1),1);

        _btns = transform.GetComponentsInChildren<Button>();
        for (int i = 0; i < _btns.Length; i++)
        {
            // Buttons come in child order, and indices up to the progress value are unlocked.
            if (i <= PlayerPrefs.GetInt("LevelSelection"))
            {
                // This returns from the whole method, so when progress is 5 or more and a sixth
                // button exists, the map scroll below is skipped.
                if (i >= 5)
                {
                    return;
                }
                Debug.Log(_btns[i]);
                // Clicks arrive through EventTriggerListener rather than the Button component.
                _btns[i].interactable = false;
                _btns[i].GetComponent<LevelBtnItem>().SetUnlock();
                EventTriggerListener.Get(_btns[i].gameObject).onClick = OnLevelBtnClick;
            }
        }

        if (PlayerPrefs.GetInt("LevelSelection") != 5)
        {
            _all.DOLocalMoveX(_btns[PlayerPrefs.GetInt("LevelSelection")].GetComponent<LevelBtnItem>().SelfPosX, 1)
                .SetEase(Ease.InOutBack);
        }
    }

    private void OnLevelBtnClick(GameObject go)
    {
        // A set scene name means a click is already in progress, so further clicks are ignored.
        if (!string.IsNullOrEmpty(_sceneName))
        {
            return;
        }
        Singleton<AudioManager>.Instance.PlayBGM("BGM2");
        Singleton<AudioManager>.Instance.PlayEffect("点击关卡",false);
        _btnDB = go.GetComponentInChildren<UnityArmatureComponent>();
        _btnDB.animation.Play("Click",1);
        _btnDB.AddDBEventListener(EventObject.COMPLETE, OnBtnDBFinish);
        _sceneName = go.GetComponent<LevelBtnItem>().SceneName;

        if (_sceneName == "老师批改作业")
        {
            ModificationsUI.IsPlayAnim = true;
        }
        Debug.Log(go);
    }

    private void OnBtnDBFinish(string type, EventObject eventObject)
    {
        // Removed before loading so the handler runs only once.
        _btnDB.RemoveDBEventListener(EventObject.COMPLETE, OnBtnDBFinish);
        Debug.Log("跳转场景");
        SceneMgr.Instance.LoadNextScene(_sceneName);
    }

}
