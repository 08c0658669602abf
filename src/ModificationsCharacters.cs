/*
 * Handles a click on one cell of the odd-character grid. An odd cell is revealed, counted through
 * ModificationsManager.AddFont, and marked with a particle burst that uses the character's own
 * texture. Any other cell plays the wrong-answer voice and sound and shakes the panel through
 * Chance(true).
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ModificationsCharacters : MonoBehaviour
{
    
    public bool IsBadGem;
    private Button _btnGem;
    private Transform _gemTrans;
    void Start()
    {
        _btnGem = gameObject.GetComponent<Button>();
        _btnGem.onClick.AddListener(OnBtnGemClick);
    }

    private void OnBtnGemClick()
    {
        if (IsBadGem)
        {
            // Clearing the flag makes each odd cell count once; a later click on the same cell
            // takes the wrong-answer branch.
            IsBadGem = false;
            AudioManager.Instance.PlayEffect("点击文字");
            transform.GetChild(0).GetComponent<Image>().enabled = false;
            Debug.Log("点击到错误的文字");
            GetComponent<Image>().color = Color.white;
            Texture texture = transform.GetChild(0).GetComponent<Image>().mainTexture;
            ModificationsManager.Instance.AddFont();
            GameObject fallingItem = Instantiate(GameObject.Find("字体通关彩带"));
            fallingItem.transform.position = transform.position;
            fallingItem.GetComponent<Renderer>().material.mainTexture = texture;
            fallingItem.GetComponent<ParticleSystem>().Play();
            Destroy(fallingItem, 2);
        }
        else
        {
            VoiceManager.Instance.PlayVoices("不对哦，");
            AudioManager.Instance.PlayEffect("时间到");
            ModificationsManager.Instance.Chance(true);
            Debug.Log("点击到正确的文字");
        }
    }

}
