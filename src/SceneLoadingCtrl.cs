/*
 * Loading screen: it loads the scene named in SceneMgr in the background, holds back its
 * activation and plays the bone animation. Update waits for Unity to report 0.9, where a held load
 * stops. It then counts _curProgress up by one per frame to 100 before letting the scene activate
 * and hiding the animation.
 */
using DragonBones;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoadingCtrl : MonoBehaviour {

    [SerializeField]
    private UnityArmatureComponent _bone;

    private AsyncOperation _async;
    private int _curProgress;
    

    private void Start ()
    {
        StartCoroutine(LoadingScene());

        _bone.gameObject.SetActive(true);
    }



    private IEnumerator LoadingScene()
    {
        // Moves this object last among its siblings so it draws on top of them.
        transform.SetAsLastSibling();
        string nextScene = SingletonNormal<SceneMgr>.Instance.SceneName;
       
        if (string.IsNullOrEmpty(nextScene))
            yield break;

        _async = SceneManager.LoadSceneAsync(nextScene);
        _async.allowSceneActivation = false;


        _bone.animation.Play("Jump",-1);

        yield return _async;

    }

    private void Update()
    {
        int curProgress = 0;

        //加载进度值
        if (_async.progress < 0.9f)
        {
            curProgress = (int)_async.progress * 100;
        }
        else
        {
            curProgress = 100;

            if (_curProgress < curProgress)
            {
                ++_curProgress;
            }
            else
            {
                _async.allowSceneActivation = true;
                _bone.gameObject.SetActive(false);
            }
        }
    }
}
