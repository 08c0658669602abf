/*
 * Moves a character across the screen each frame, bouncing at a horizontal limit, and pauses it to
 * play a Click animation when tapped; any animation completing resumes the movement.
 */
using DragonBones;
using UnityEngine;
using UnityEngine.EventSystems;

public class GamePlayer : MonoBehaviour,IPointerDownHandler
{
    [SerializeField]
    private GameObject[] _pos;

    private UnityArmatureComponent _playerDB;

    private int _ySpeed = -60;

    private int _xSpeed = 500;


    private bool isMove = true;
    private bool _isDown = true;

    // Start is called before the first frame update
    void Start()
    {
        _playerDB = GetComponentInChildren<UnityArmatureComponent>();

        _playerDB.animation.Play("Idle",1);

        _playerDB.AddDBEventListener(EventObject.COMPLETE, OnIdle);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isMove)
        {
            return;
        }
        transform.position += new Vector3(_xSpeed,_ySpeed,0) * Time.deltaTime;

        // Past 3400 local units on either side, x and y speed both flip, and negating the x scale
        // mirrors the sprite.
        if (Mathf.Abs(transform.localPosition.x) > 3400)
        {
            _xSpeed *= -1;

            Vector3 pos = transform.localScale;

            pos.x *= -1;

            _ySpeed *= -1;

            transform.localScale = pos;
        }
    }

    /// <summary>
    /// Listens for every completion, so it also fires after the one-shot Idle started in Start.
    /// </summary>
    private void OnIdle(string type, EventObject eventObject)
    {
        _isDown = true;
        isMove = true;
        _playerDB.animation.Play("Idle",-1);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!_isDown)
        {
            return;
        }

        _isDown = false;

        isMove = false;
        _playerDB.animation.Play("Click",1);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Trigger contact stops vertical drift; leaving sets it to +60 regardless of its earlier
        // sign.
        _ySpeed = 0;
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        _ySpeed = 60;
    }
}
