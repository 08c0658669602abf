using DG.Tweening;
using UnityEngine.SceneManagement;

public class SceneMgr : SingletonNormal<SceneMgr>
{
    public string SceneName;

    public SceneMgr()
    {
        // A finished game goes back to level selection, where the level it opened shows its unlock.
        MessageCenter.AddMsgListener("PLAY_GAMEOVER_ANIM", msgEntity => LoadNextScene("关卡选择"));
    }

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
