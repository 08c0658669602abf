/*
 * Makes the first tip marker pulse forever, scaling to 1.2 and back every 0.5 s with a yoyo loop.
 */
using DG.Tweening;
using UnityEngine;

public class WaterPipeTips : MonoBehaviour {

    [SerializeField]
    private Transform[] _tips;
    // Use this for initialization
    void Start ()
    {
        _tips[0].DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);
       
    }
	
}
