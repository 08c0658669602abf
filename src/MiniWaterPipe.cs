/*
 * Models one rotatable pipe piece in a pipe-connecting puzzle. A click turns the piece 90° with a
 * tween. Trigger contacts with colliders tagged "水管口" build a list of neighbouring pieces, and
 * contact with a "出水口" collider marks the piece as carrying water (Outlet). SetOutlet pushes that
 * flag to unconnected neighbours recursively and lights them, and SetOutletFalse clears it the
 * same way. A piece tagged "进水口" that is still connected half a second later tells
 * MiniWaterPipeMgr to advance the level.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MiniWaterPipe : MonoBehaviour
{
    /// <summary>
    /// True while this piece is linked to the water source; neighbours copy it during propagation.
    /// </summary>
    public bool Outlet;
    /// <summary>
    /// Both flags are true only while the rotation tween runs, so trigger changes count as
    /// connections or disconnections only when a piece is being turned.
    /// </summary>
    bool _isOutletExit;
    bool _isOutletEnter;

    /// <summary>
    /// The neighbour (or this piece itself) that passed water to this piece; a disconnection does
    /// not clear that neighbour.
    /// </summary>
    GameObject _outlet;

    /// <summary>
    /// Kept separately from the transform so each click adds exactly 90° to the last target angle.
    /// </summary>
    float _angle;

    /// <summary>
    /// Pieces whose "水管口" colliders currently overlap this piece, filled and emptied by the trigger
    /// callbacks.
    /// </summary>
    List<MiniWaterPipe> _miniWP = new List<MiniWaterPipe>();

    /// <summary>
    /// Blocks new clicks until the current rotation tween completes.
    /// </summary>
    bool _isMouse = true;

    // Use this for initialization
    void Start()
    {
        // Starts from the placed rotation so the first click turns relative to it.
        _angle = transform.rotation.eulerAngles.z;
    }

    /// <summary>
    /// Raycasts UI graphics at the mouse position through UIObjectMask's GraphicRaycaster; any hit
    /// means the click landed on UI and the pipe ignores it.
    /// </summary>
    private bool CheckGuiRaycastObjects()
    {
        UnityEngine.EventSystems.PointerEventData eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventData.pressPosition = Input.mousePosition;
        eventData.position = Input.mousePosition;

        List<UnityEngine.EventSystems.RaycastResult> list = new List<UnityEngine.EventSystems.RaycastResult>();
        UIObjectMask.Instance.GraphicRaycaster.Raycast(eventData, list);
        Debug.Log(list.Count);
        return list.Count > 0;
    }

    private void OnMouseDown()
    {
        if (CheckGuiRaycastObjects())
            return;
        if (_isMouse)
        {
            MiniWaterPipeMgr.Instance.SetOnClicks();
            _isMouse = false;
            _isOutletExit = true;
            _isOutletEnter = true;
            // Trace from 0: clicks give 90, 180, 270, 360, then 450 exceeds 360 and wraps to 90.
            _angle += 90;
            if (_angle > 360)
                _angle = 90;
            Singleton<AudioManager>.Instance.PlayEffect("甩1");
            // The flags are cleared in OnComplete, so both stay set for the full 0.3 s turn.
            transform.DORotate(new Vector3(0, 0, _angle), 0.3f, RotateMode.Fast).OnComplete(() =>
              {
                  _isOutletEnter = false;
                  _isOutletExit = false;
                  _isMouse = true;
              });
        }
    }

    /// <summary>
    /// Copies this piece's Outlet value (false when reached from a disconnection) to neighbours
    /// that are still lit, then recurses; a neighbour already cleared fails the check, which ends
    /// the walk.
    /// </summary>
    public void SetOutletFalse()
    {
        for (int i = 0; i < _miniWP.Count; i++)
        {
            if (_miniWP[i].Outlet)
            {
                _miniWP[i].Outlet = Outlet;
                _miniWP[i].SetOutletFalse();
                _miniWP[i].Fade(0);
            }
        }
    }

    /// <summary>
    /// Marking a neighbour before recursing into it means, once this piece is connected, a piece
    /// already reached is skipped, so loops in the network end.
    /// </summary>
    public void SetOutlet(GameObject outlet)
    {
        // Passing this piece's own object leaves the stored source unchanged.
        if (outlet != gameObject)
        {
            _outlet = outlet;
            Debug.Log(gameObject.name + "的出水处：" + _outlet);
        }
        SetNextLevel();
        for (int i = 0; i < _miniWP.Count; i++)
        {
            if (!_miniWP[i].Outlet)
            {
                Debug.Log(gameObject.name + "连" + _miniWP[i].name);
                _miniWP[i].Outlet = Outlet;
                _miniWP[i].SetOutlet(gameObject);
                _miniWP[i].Fade(1);
            }
        }
    }

    /// <summary>
    /// 如果是进水口，则判断管道是否接触水源
    /// </summary>
    void SetNextLevel()
    {
        // Only the inlet piece checks for the win; the 0.5 s delay lets the tween settle before
        // Outlet is read.
        if (gameObject.tag == "进水口")
        {
            SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(0.5f, () =>
             {
                 if (Outlet)
                 {
                     Debug.Log(333);
                     MiniWaterPipeMgr.Instance.NextLevel();
                 }
             });
        }
    }

    /// <summary>
    /// a is 0 or 1; tweens the alpha of the "发光" child sprite over 0.5 s.
    /// </summary>
    void Fade(int a)
    {
        transform.Find("发光").GetComponent<SpriteRenderer>().DOFade(a, 0.5f);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Touching the source marks this piece as its own source and spreads water to its current
        // neighbours.
        if (collision.tag == "出水口")
        {
            Outlet = true;
            _outlet = gameObject;
            SetOutlet(gameObject);
            Fade(1);
            return;
        }       
        // The overlapping collider is a child of the neighbour, so the component is read from its
        // parent.
        if (collision.tag == "水管口")
        {
            MiniWaterPipe mwp = collision.transform.parent.GetComponent<MiniWaterPipe>();
            _miniWP.Add(mwp);
            Debug.Log(gameObject.name + "存入：" + mwp.name);
            // A new contact made during rotation either spreads water from this piece or takes
            // water from the neighbour, which becomes the source.
            if (_isOutletEnter)
            {
                if (Outlet)
                {
                    SetOutlet(gameObject);
                }
                else if (mwp.Outlet)
                {
                    Outlet = mwp.Outlet;
                    Fade(1);
                    SetOutlet(mwp.gameObject);
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving the source unlights only this piece; neighbours are not cleared here.
        if (collision.tag == "出水口")
        {
            Outlet = false;
            Fade(0);
            return;
        }
        if (collision.tag == "水管口")
        {
            for (int i = 0; i < _miniWP.Count; i++)
            {
                // Neighbours are matched by object name, so pieces need unique names.
                if (_miniWP[i].name == collision.transform.parent.name)
                {
                    // Only a turning piece loses water on separation; the neighbour recorded as
                    // its source is not cleared.
                    if (_isOutletExit)
                    {
                        Outlet = false;
                        Fade(0);
                        if (_outlet != null && _miniWP[i].name != _outlet.name)
                        {
                            _miniWP[i].Outlet = Outlet;
                            _miniWP[i].SetOutletFalse();
                            _miniWP[i].Fade(0);
                        }
                    }
                    Debug.Log(gameObject.name + "删除：" + _miniWP[i].name);
                    _miniWP.Remove(_miniWP[i]);
                }
            }
        }
    }
}
