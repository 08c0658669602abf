/*
 * Spawns candy prefabs on a timer: between StartInvoke and StopInvoke, each tick places one copy
 * at every spawn point and tints it with a random entry from colors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoughnutCandy : MonoBehaviour
{
    [SerializeField]
    private GameObject _candy;
    [SerializeField]
    private Color[] colors;
    [SerializeField]
    private Transform[] _pos;
	void Start ()
    {
      
	}
	
	public void StartInvoke()
    {
        // The first batch comes 0.3 s after the call, then one every 0.3 s; StopInvoke's
        // CancelInvoke stops every pending invoke on this behaviour.
        InvokeRepeating("StartCandy", 0.3f, 0.3f);
    }

    public void StopInvoke()
    {
        CancelInvoke();
    }

    private void StartCandy()
    {
        for(int i=0;i< _pos.Length;i++)
        {
            GameObject go = Instantiate(_candy);
            go.transform.position = _pos[i].position;
            // Integer Random.Range excludes the upper bound, so the index stays within 0 to
            // colors.Length - 1.
            go.GetComponent<SpriteRenderer>().color = colors[Random.Range(0, colors.Length)];
        }        
    }

    IEnumerator CreateCandy(Vector2 pos)
    {
        float time = Random.Range(0f, 1f);
        yield return new WaitForSeconds(time);
        GameObject go = Instantiate(_candy);
        go.transform.position = pos;
    }
}
