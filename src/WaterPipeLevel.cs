/*
 * Checks one level's pipes for an unbroken run. AddWaterPipe, called by WaterPipe whenever a
 * contact changes, walks _waterPipe in list order: pipes with _Connect of 2 or more before the
 * first gap are counted and locked at half alpha, and pipes after the gap are set back to full
 * alpha. When every pipe is counted, the start animation plays, the pipes glow one by one, and
 * after the end animation completes WaterPipeManager moves to the next level.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DragonBones;
using UnityEngine;

public class WaterPipeLevel : MonoBehaviour {

    private int _maxWaterCount;
    private int _waterCount;
    [SerializeField]
    private UnityArmatureComponent _startDB;
    [SerializeField]
    private UnityArmatureComponent _endDB;
    private bool _isFade;
    [SerializeField]
    private List<GameObject> _waterPipe=new List<GameObject>();
    // Use this for initialization
    void Start ()
    {
        // The list's size at Start is the count a full run must reach.
        _maxWaterCount = _waterPipe.Count;
    }

    // Update is called once per frame
    void Update ()
    {
		
	}

    public void ResetWaterPipe()
    {
        for(int i=0;i<_waterPipe.Count; i++)
        {
            // Adds the pipes with fewer than two contacts to _waterCount without resetting it
            // first.
            if(_waterPipe[i].GetComponent<WaterPipe>()._Connect<2)
            {
                _waterCount++;
            }
        }
    }

    public void AddWaterPipe()
    {
        _isFade = true;
        // Example with _Connect values [2, 2, 1, 2]: the first two are counted and set to 0.5, the
        // third ends the run without a SetConnect call, and the fourth gets 1, so _waterCount is
        // 2, short of 4.
        _waterCount = 0;
        for (int i=0;i<_waterPipe.Count;i++)
        {            
            if (_isFade)
            {
                if (_waterPipe[i].GetComponent<WaterPipe>()._Connect>=2)
                {
                    _waterCount++;
                    _waterPipe[i].GetComponent<WaterPipe>().SetConnect(0.5f);

                }
                else
                {
                    _isFade = false;
                }
            }
            else
            {
                _waterPipe[i].GetComponent<WaterPipe>().SetConnect(1f);

            }           
        }
        Debug.Log("连接管道的数量："+ _waterCount);
        if(_waterCount>= _maxWaterCount)
        {
            Singleton<AudioManager>.Instance.PlayEffect("冲水短");
            _startDB.animation.Play("Win", 1);
            // The glow starts one second before the start animation's total time ends.
            SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(_startDB.animation.lastAnimationState.totalTime-1f, () =>
            {
                OnWaterPipeGlow();
            });
        }
    }

    void OnWaterPipeGlow()
    {
        StartCoroutine(WaterPipeGlow());
    }

    IEnumerator WaterPipeGlow()
    {
        for(int i=0;i< _waterPipe.Count; i++)
        {
            _waterPipe[i].GetComponent<WaterPipe>().Glow(1);
            yield return new WaitForSeconds(0.2f);
        }
        _endDB.animation.Play("Win", 1);
        _endDB.AddDBEventListener(EventObject.COMPLETE, OnNextLevel);
    }

    void OnNextLevel(string type, EventObject eventObject)
    {
        // Removing the listener first means NextLevel runs once for this completion.
        _endDB.RemoveDBEventListener(EventObject.COMPLETE, OnNextLevel);
        WaterPipeManager.Instance.NextLevel();
    }
}
