/*
 * Rotates the parent pipe by 90 degrees per click, starting from the parent's own z rotation,
 * while ignoring clicks over UI and clicks during the 0.3 s turn. On a pipe flagged isTips, the
 * first click also advances the hint in WaterPipeManager and the second removes this component
 * without turning, so that pipe stops reacting.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class WaterPipeCilck : MonoBehaviour {


    private float _angle;
    private int index;
    public bool isTips;
    /// <summary>
    /// False while a turn tween runs; the tween's onComplete sets it back.
    /// </summary>
    private bool isOnMouse = true;
	void Start ()
    {
        _angle = transform.parent.rotation.eulerAngles.z;
	}

    /// <summary>
    /// Raycasts the current mouse position through UIObjectMask's GraphicRaycaster; any hit means a
    /// UI graphic covers the pointer.
    /// </summary>
    bool CheckGuiRaycastObjects()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.pressPosition = Input.mousePosition;
        eventData.position = Input.mousePosition;

        List<RaycastResult> list = new List<RaycastResult>();
        UIObjectMask.Instance.GraphicRaycaster.Raycast(eventData, list);
        return list.Count > 0;
    }

    void OnMouseDown()
    {
        // The UI check comes before the busy flag, so a click blocked by UI does not lock the
        // pipe.
        if (CheckGuiRaycastObjects())
        {
            return;
        }
        if (!isOnMouse)
            return;
        isOnMouse = false;
        if (isTips)
        {
            index++;
            if(index>=2)
            {
                Destroy(this);
                return;
            }
            WaterPipeManager.Instance.SetTips();
        }
        Singleton<AudioManager>.Instance.PlayEffect("甩1");
        // Steps run 0, 90, 180, 270, then 270 + 90 = 360 is the same turn as 0 and resets to it.
        _angle += 90;
     
        if (_angle>= 360)
        {
            _angle= 0f;
        }
        transform.parent.DORotate(new Vector3(0, 0,_angle), 0.3f).onComplete=()=> {
       
            isOnMouse = true;
        };
    }
}
