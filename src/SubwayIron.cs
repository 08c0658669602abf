//==========================================================================================
//功能：地铁-熨斗
//时间：2022/4/26
//==========================================================================================
using UnityEngine;
using UnityEngine.EventSystems;

public class SubwayIron : MonoBehaviour,IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        // Follows the pointer; going through Vector2 sets the iron's z to 0.
        Vector2 worldPos=Camera.main.ScreenToWorldPoint(eventData.position);
        transform.position=worldPos;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // On first touching a Money-tagged collider, hides the tip hand and starts the looping
        // iron sound.
        if(collision.tag=="Money")
        {
            CMTipHand.Instance.OnStopTips();
            Singleton<AudioManager>.Instance.PlayEffect("电熨斗",true);
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if(collision.tag=="Money")
        {
            // While the overlap lasts, each physics callback advances the money's ironing progress
            // and keeps the particles running.
            collision.GetComponent<SubwayMoney>().OnPointerDown();
            transform.GetComponentInChildren<ParticleSystem>().Play();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.tag=="Money")
        {
            transform.GetComponentInChildren<ParticleSystem>().Stop();
            Singleton<AudioManager>.Instance.StopEffect("电熨斗");
        }
    }

    private void OnDestroy()
    {
        // Also stops the loop if the iron is destroyed while it is still over the money.
        Singleton<AudioManager>.Instance.StopEffect("电熨斗");
    }
}
