/*
 * Controls the penguin's DragonBones armature. It plays animations requested through the
 * "PFOnPlayPenguinDb" message and switches to a failure sequence when the penguin falls below y =
 * -20 or is hit by a "阳光粒子(Clone)" object. The failure sequence plays "Halo", waits for its
 * length, then plays "Die" and reports the failure to PFMgr.
 */
using UnityEngine;
using DragonBones;

public class PFPenguinCtrl : MonoBehaviour
{
    [SerializeField]
    private GameObject _teXiao;

    /// <summary>
    /// Latch that ignores later animation requests and makes the failure sequence run once.
    /// </summary>
    bool _isFail;

    UnityArmatureComponent _penguinDB;

    // Use this for initialization
    void Start()
    {
        _penguinDB = GetComponentInChildren<UnityArmatureComponent>();
        MessageCenter.AddMsgListener("PFOnPlayPenguinDb", OnPlayPenguinDb);
    }

    private void OnDestroy()
    {
        MessageCenter.RemoveMsgListener("PFOnPlayPenguinDb", OnPlayPenguinDb);
    }

    void OnPlayPenguinDb(MessageEntity msgEntity)
    {
        // Resets rotation to upright so the played animation is not tilted by physics.
        if (_isFail)
            return;
        transform.rotation = Quaternion.Euler(Vector3.zero);
        string animationName = (string)msgEntity.Value[0];
        _penguinDB.animation.Play(animationName);
    }

    void Fail(bool isDie = false)
    {
        if (_isFail)
            return;
        _isFail = true;
        if (isDie)
        {
            Singleton<AudioManager>.Instance.PlayEffect("企鹅死");
            PFMgr.Instance.SetMask();
        }
        _penguinDB.animation.Play("Halo");
        // Read right after Play, so it holds the "Halo" clip length used as the delay before
        // "Die".
        float halo = _penguinDB.animation.lastAnimationState.totalTime;
        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(halo, () =>
        {
            // Plays "Die" a single time before reporting the failure.
            _penguinDB.animation.Play("Die", 1);
            PFMgr.Instance.Fail();
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame while below -20; the _isFail latch keeps it to one call.
        if (transform.position.y < -20)
        {
            Fail(true);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.name == "阳光粒子(Clone)")
        {
            // Fail() without isDie skips the death sound and mask, so the sound is played here
            // instead.
            Fail();
            Singleton<AudioManager>.Instance.PlayEffect("企鹅死");
            GameObject texiao = Instantiate(_teXiao);
            texiao.transform.position = collision.transform.position;
            Destroy(texiao, 2);
            Destroy(collision.gameObject);
        }
    }
}
