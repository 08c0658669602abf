/*
 * Controls a block the player positions before it falls. It finds its Point1 and Point2 children
 * and counts overlapping triggers. While anything overlaps, the sprite goes half transparent and
 * PFMgr is told the spot is taken. After 10 seconds without being dropped, it asks for the hand
 * tip.
 */
using UnityEngine;

public class PFShapeCtrl : MonoBehaviour
{
    SpriteRenderer _sprite;

    Color _color;

    /// <summary>
    /// Overlap counter; with two contacts entered and one left, the count is 1 and the block stays
    /// translucent.
    /// </summary>
    int _count;

    Transform[] _pos = new Transform[2];

    float _time;

    bool _isTips;

    // Use this for initialization
    void Start()
    {
        // i runs 1 to 2 so the names become "Point1" and "Point2" at indices 0 and 1.
        for (int i = 1; i < _pos.Length + 1; i++)
        {
            _pos[i - 1] = transform.Find("Point" + i);

        }
        _sprite = transform.Find("图片").GetComponent<SpriteRenderer>();
        _color = _sprite.color;
    }

    void Update()
    {
        if (_isTips)
            return;
        // The timer stops once the tip is shown or Whereabouts sets _isTips.
        _time += Time.deltaTime;
        if (_time >= 10)
        {
            _isTips = true;
            MessageCenter.DispatchMessage("PFOnTipsHand", new MessageEntity(null, true));
        }
    }

    /// <summary>
    /// Turns the block into a solid dynamic body so it falls; the hand tip is hidden only if it was
    /// shown, and otherwise it no longer comes.
    /// </summary>
    public void Whereabouts()
    {
        GetComponent<Collider2D>().isTrigger = false;
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        if (!_isTips)
        {
            _isTips = true;
            return;
        }
        MessageCenter.DispatchMessage("PFOnTipsHand", new MessageEntity(null, false));
    }

    public Transform[] GetPos()
    {
        return _pos;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        _count++;
        _color.a = 0.5f;
        _sprite.color = _color;
        // The sprite's first child is shown only while overlapped.
        _sprite.transform.GetChild(0).gameObject.SetActive(true);
        PFMgr.Instance.SetIsShape(true);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        _count--;
        // Restores full opacity only once every overlap has left.
        if (_count <= 0)
        {
            _color.a = 1;
            _sprite.color = _color;
            _sprite.transform.GetChild(0).gameObject.SetActive(false);
            PFMgr.Instance.SetIsShape(false);
        }
    }
}
