using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the saved level, puts its shapes in play one by one, lets the sunlight fall and decides
/// the level: a penguin that is hit or falls off fails it, one that is still fine wins it.
/// </summary>
public class PFMgr : MonoBehaviour
{
    public static PFMgr Instance;

    /// <summary>
    /// Retries of the current level; static, so it survives the reload.
    /// </summary>
    public static int FailCount;

    /// <summary>
    /// One level per PFLevelIndex. A level's shapes are its children with a PFShapeCtrl, in the
    /// order they come, each named by its type.
    /// </summary>
    [SerializeField]
    private GameObject[] _levels;
    [SerializeField]
    private GameObject _sunlightPre;
    [SerializeField]
    private float _sunlightTime = 5;
    [SerializeField]
    private GameObject _mask;
    [SerializeField]
    private GameObject _failUI;
    [SerializeField]
    private GameObject _winUI;

    PFUI _ui;
    PFShapeCtrl[] _shapes;
    int _shapeIndex = -1;
    PFShapeCtrl _shape;
    bool _isShape;
    bool _isFail;
    float _downTime = -1;
    Vector3 _offset;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        _ui = GameObject.Find("Canvas").GetComponent<PFUI>();
        GameObject level = _levels[PlayerPrefs.GetInt("PFLevelIndex")];
        level.SetActive(true);
        List<PFShapeCtrl> shapes = new List<PFShapeCtrl>();
        for (int i = 0; i < level.transform.childCount; i++)
        {
            PFShapeCtrl shape = level.transform.GetChild(i).GetComponent<PFShapeCtrl>();
            if (shape != null)
                shapes.Add(shape);
        }
        _shapes = shapes.ToArray();
        string[] types = new string[_shapes.Length];
        for (int i = 0; i < _shapes.Length; i++)
        {
            types[i] = _shapes[i].name;
        }
        _ui.SetTipsType(types);

        MessageCenter.AddMsgListener("OnCreateAcidRain", OnCreateAcidRain);
        MessageCenter.AddMsgListener("PFOnTipsHand", OnTipsHand);
    }

    private void OnDestroy()
    {
        MessageCenter.RemoveMsgListener("OnCreateAcidRain", OnCreateAcidRain);
        MessageCenter.RemoveMsgListener("PFOnTipsHand", OnTipsHand);
    }

    /// <summary>
    /// 下一个方块: the first one starts the clock.
    /// </summary>
    public void CreateShape()
    {
        _shapeIndex++;
        if (_shapeIndex == 0)
            MessageCenter.DispatchMessage("PFOnStartTime", null);
        _isShape = false;
        _shape = _shapes[_shapeIndex];
        _shape.gameObject.SetActive(true);
        _shape.GetComponent<PFPlayAudio>().SetNewTips();
    }

    public void CreateNextShapeUI(string shapeName)
    {
        _ui.NextShapeUI(shapeName);
    }

    /// <summary>
    /// True while the shape in play overlaps something, so it can't be dropped there.
    /// </summary>
    public void SetIsShape(bool isShape)
    {
        _isShape = isShape;
    }

    /// <summary>
    /// 遮罩: input no longer reaches the shapes.
    /// </summary>
    public void SetMask()
    {
        _mask.SetActive(true);
    }

    public void Fail()
    {
        _isFail = true;
        _mask.SetActive(true);
        _failUI.SetActive(true);
    }

    /// <summary>
    /// The finger carries the shape in play; a double click drops it where nothing blocks it.
    /// </summary>
    void Update()
    {
        if (_shape == null || _mask.activeSelf)
            return;
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = _shape.transform.position.z;
        if (Input.GetMouseButtonDown(0))
        {
            if (Time.time - _downTime < 0.3f && !_isShape)
            {
                _downTime = -1;
                Drop();
                return;
            }
            _downTime = Time.time;
            _offset = _shape.transform.position - pos;
        }
        else if (Input.GetMouseButton(0))
        {
            _shape.transform.position = pos + _offset;
        }
    }

    void Drop()
    {
        _shape.Whereabouts();
        _shape = null;
        _ui.NextTips();
        if (_shapeIndex + 1 < _shapes.Length)
            CreateShape();
        else
            _ui.SunlightBtn.gameObject.SetActive(true);
    }

    void OnTipsHand(MessageEntity msgEntity)
    {
        if ((bool)msgEntity.Value[0] && _shape != null)
        {
            Transform[] pos = _shape.GetPos();
            CMTipHand.Instance.OnStartTips(pos[0].position, pos[1].position);
        }
        else
            CMTipHand.Instance.OnStopTips();
    }

    void OnCreateAcidRain(MessageEntity msgEntity)
    {
        _ui.SunlightBtn.gameObject.SetActive(false);
        StartCoroutine(Sunlight());
    }

    /// <summary>
    /// Rays fall at random across the stage, from the height of the prefab, then the level is
    /// decided once the last ones have landed and a hit penguin has shown its halo.
    /// </summary>
    IEnumerator Sunlight()
    {
        for (float time = 0; time < _sunlightTime; time += 0.2f)
        {
            GameObject ray = Instantiate(_sunlightPre);
            ray.transform.position = _sunlightPre.transform.position + new Vector3(Random.Range(-8f, 8f), 0, 0);
            Destroy(ray, 3);
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(3);
        if (_isFail)
            yield break;
        PlayerPrefs.SetInt("PFLevelIndex", PlayerPrefs.GetInt("PFLevelIndex") + 1);
        MessageCenter.DispatchMessage("PFOnPlayPenguinDb", new MessageEntity(null, "Happy1"));
        _mask.SetActive(true);
        _winUI.SetActive(true);
    }
}
