using DG.Tweening;
using UnityEngine.SceneManagement;

public class SceneMgr : SingletonNormal<SceneMgr>
{
    public string SceneName;


    public void LoadNextScene(string sceneName)
    {
        // Cancels waits queued on the shared helper so their callbacks do not fire after the scene
        // changes.
        SingletonMono<WaitToDoSomething>.Instance.StopAllCoroutines();

        SceneName = sceneName;
        // The loading scene reads SceneName to know which scene to load.
        SceneManager.LoadScene("SceneLoading");
    }

}
