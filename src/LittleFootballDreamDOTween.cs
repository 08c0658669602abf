/*
 * Keeps a decorative object moving. At start it begins an endless back-and-forth tween, or, when
 * rotatebool is set, it spins the object every frame instead. An object that falls below y = -9
 * goes back to its start with its Rigidbody2D stopped.
 */
using DG.Tweening;
using UnityEngine;

public class LittleFootballDreamDOTween : MonoBehaviour {

    [SerializeField]
    private bool rotatebool;
    [SerializeField]
    private bool ribbon;
    [SerializeField]
    private Vector3 _pos;
    [SerializeField]
    private float _time;
    private Vector3 _mypos;

    private int _rotZ;



    private void Start ()
    {
        // Saved before any tween moves the object, so the reset in Update returns here.
        _mypos = transform.position;

        if (!rotatebool)
        {
            if (ribbon)
            {
                transform.DORotate(new Vector3(0, 0, 30), _time).SetLoops(-1, LoopType.Yoyo);
                transform.DOMoveX(transform.position.x + _pos.x, _time).SetLoops(-1, LoopType.Yoyo);
            }
            else
                transform.DOMove(transform.position + _pos, _time).SetLoops(-1, LoopType.Yoyo);
        }
        
    }



    private void Update()
    {

        //球 旋转
        if (rotatebool)
        {
            // Two degrees per frame, so the spin speed follows the frame rate.
            _rotZ += 2;
            transform.rotation = Quaternion.Euler(0,0, _rotZ);
        }


        if (transform.position.y < -9)
        {
            transform.position = _mypos;
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;
        }
            
    }
}
