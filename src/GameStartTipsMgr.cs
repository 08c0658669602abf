/*
 * Shows a start-of-game tips panel: Start slides it in, sets the localized title and skill texts
 * and plays the Voice prompt, then closes it after 6 s and dispatches Message if set. When the
 * panel arrives, the items pop in one every 0.2 s with the Audio effect; once enough punches
 * finish, each item's score text is set and its ring fills in turn.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameStartTipsMgr : MonoBehaviour
{
    /// <summary>
    /// Message name sent through MessageCenter when the tips close; an empty value sends nothing.
    /// </summary>
    public string Message;

    [SerializeField]
    private GameObject _mask;
    [SerializeField]
    private GameObject _goBg;
    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private GameObject[] _items;
    [SerializeField]
    private Text[] _txtScores;
    [SerializeField]
    private Text[] _txtSkill;
    /// <summary>
    /// One score per item, read as a percentage; _txtScores and Scores need at least as many
    /// entries as _items.
    /// </summary>
    public int[] Scores;
    public string Title;
    public string Voice;
    public string Audio;

    /// <summary>
    /// Count of finished item punch tweens, read by OnItemShow.
    /// </summary>
    private int _index;

    // Use this for initialization
    void Start()
    {
        SetTips();
        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(6, () =>
        {
            CloseTips();
            if (!string.IsNullOrEmpty(Message))
            {
                MessageCenter.DispatchMessage(Message, null);
            }

        });
        if (!string.IsNullOrEmpty(Voice))
        {
            VoiceManager.Instance.PlayVoices(Voice);
        }
    }
    void CloseTips()
    {
        _mask.SetActive(false);
        // Slides the panel up to anchored y 1200 over 1 s.
        _goBg.GetComponent<RectTransform>().DOAnchorPosY(1200, 1);
    }

    void SetTips(bool isMask = true, int posY = 0)
    {
        _mask.SetActive(isMask);
        _goBg.GetComponent<RectTransform>().DOAnchorPosY(posY, 1).onComplete = OnBgMove;
        _txtTitle.text = LanguageLocalization.GetLanguage(Title);
        SetSkillText();
    }

    void SetSkillText()
    {
        for(int i=0;i< _txtSkill.Length;i++)
        {
            // Each text object's name serves as its localization key.
            _txtSkill[i].text = LanguageLocalization.GetLanguage(_txtSkill[i].gameObject.name);
        }
    }

    void OnBgMove()
    {
        StartCoroutine(ShowItem());
    }
    IEnumerator ShowItem()
    {
        for (int i = 0; i < _items.Length; i++)
        {
            Singleton<AudioManager>.Instance.PlayEffect(Audio);
            _items[i].SetActive(true);
            _items[i].transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.2f, 10, 1).onComplete = OnItemShow;
            yield return new WaitForSeconds(0.2f);
        }
    }

    void OnItemShow()
    {
        _index++;
        // Circles start once, after the second-to-last punch: with 3 items, when _index reaches 2
        // (with a single item, after its punch).
        if (_index == Mathf.Max(_items.Length-1, 1))
        {
            StartCoroutine(SetScoreCircle());
        }
    }

    IEnumerator SetScoreCircle()
    {
        for (int i = 0; i < _items.Length; i++)
        {
            _txtScores[i].text = Scores[i].ToString();          
            yield return new WaitForSeconds(0.3f);
            // A score of 75 fills the ring to 0.75 over 1 s, 0.3 s after its number appears.
            _items[i].transform.Find("圆").GetComponent<Image>().DOFillAmount(Scores[i] / 100f, 1);
        }
    }


}
