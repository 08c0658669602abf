/*
 * Plays a named sound effect when the object hits anything not tagged "PFShape", then blocks
 * replays for the clip length plus Time. It can also ask PFMgr to show the first-use tip for
 * AudioName.
 */
using UnityEngine;

public class PFPlayAudio : MonoBehaviour
{
    public string AudioName;

    public float Time;

    bool _isAudio;

    // Use this for initialization
    void Start()
    {

    }

    public void SetNewTips()
    {
        if (AudioName == "企鹅")
        {
            return;
        }
        PFMgr.Instance.CreateNextShapeUI(AudioName);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (_isAudio)
            return;
        if (collision.gameObject.tag == "PFShape")
            return;
        _isAudio = true;
        AudioSource aud = Singleton<AudioManager>.Instance.PlayEffect(AudioName);
        // Example: a 1.5 s clip with Time 0.5 blocks new sounds for 2 s.
        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(aud.clip.length + Time, () =>
        {
            _isAudio = false;
        });
    }
}
