/*
 * A level-select button that plays an unlock or idle animation and records in PlayerPrefs that its
 * scene's unlock has been shown.
 */
using DragonBones;
using UnityEngine;

public class LevelBtnItem : MonoBehaviour
{
    /// <summary>
    /// 自身位置
    /// </summary>
    public float SelfPosX;

    /// <summary>
    /// 跳转的场景
    /// </summary>
    public string SceneName;


    private UnityArmatureComponent _btnDB;

    public UnityArmatureComponent BtnDB
    {
        get
        {
            if (_btnDB == null)
            {
                _btnDB = transform.GetComponentInChildren<UnityArmatureComponent>();
            }
            return _btnDB;
        }
    }

    public void SetUnlock()
    {
        // GetInt returns 0 for a missing key, so the unlock sound and animation run only the first
        // time; after that the key holds 1.
        if (PlayerPrefs.GetInt(SceneName) == 0)
        {
            Singleton<AudioManager>.Instance.PlayEffect("闪亮4",false);
            PlayerPrefs.SetInt(SceneName,1);
            BtnDB.animation.Play("Unlock", 1);
        }
        else
        {
            BtnDB.animation.Play("Idle", 1);
        }
        BtnDB.AddDBEventListener(EventObject.COMPLETE, OnIdle);
    }

    private void OnIdle(string type, EventObject eventObject)
    {
        // Removes itself so it handles only the first completion.
        BtnDB.RemoveDBEventListener(EventObject.COMPLETE, OnIdle);
        BtnDB.animation.Play("Idle", -1);
    }
}
