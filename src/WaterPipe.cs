/*
 * Tracks one pipe end against pipe-mouth triggers: each enter or exit of a 水管口-tagged collider
 * changes _Connect and asks the WaterPipeLevel on the pipe's grandparent to recheck the run.
 * SetConnect fades the parent's sprite, and Glow fades the first child's sprite.
 */
using DG.Tweening;
using UnityEngine;

public class WaterPipe : MonoBehaviour
{
    /// <summary>
    /// Number of overlapping pipe mouths; WaterPipeLevel treats 2 or more as connected.
    /// </summary>
    public int _Connect;
    public bool _outlet;
    private Transform _parent;
    private bool _isConnectivity = true;
	
	void Start ()
    {
        _parent = transform.parent;
    }

    public void Glow(int a)
    {
        transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(a, 0.5f);
    }

    public void SetConnect(float a)
    {
        if (!_isConnectivity)
        {
            return;
        }
      
        // A 0.5 alpha marks a pipe in the connected run: its click collider is removed and later
        // SetConnect calls return early, so it stays faded.
        if (a == 0.5f)
        {
            _isConnectivity = false;
            Destroy(transform.parent.Find("点击碰撞体").gameObject);
        }
        _parent.GetComponent<SpriteRenderer>().DOFade(a, 0.5f);
    }
	
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "水管口")
        {
            _Connect ++;
            if (_Connect >= 2)
            {
                _parent.parent.GetComponent<WaterPipeLevel>().AddWaterPipe();
            }         
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "水管口")
        {
            _Connect--;
            _parent.parent.GetComponent<WaterPipeLevel>().AddWaterPipe();
        }
    }

}
