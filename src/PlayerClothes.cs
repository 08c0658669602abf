/*
 * Dresses a DragonBones character as cook, worker or teacher by setting the display index of named
 * slots from three serialized tables. In Start each true occupation flag calls SetOccupation; if
 * several are set, the later call in the order teacher, cook, worker wins. Every Set method
 * replays the first child ParticleSystem. SetClothes first runs a one-time slot change for one
 * specific object name.
 */
using DragonBones;
using UnityEngine;
// ReSharper disable All

public class PlayerClothes : MonoBehaviour
{
    /// <summary>
    /// 衣服
    /// </summary>
    [SerializeField]
    private ClothesData[] _clothesDatas;

    /// <summary>
    /// 帽子
    /// </summary>
    [SerializeField]
    private HatData[] _hatData;

    /// <summary>
    /// 手饰
    /// </summary>
    [SerializeField]
    private HandpiecesData[] _handpiecesData;

    /// <summary>
    /// The occupation index is 0 cook, 1 worker, 2 teacher, matching the Cook, Worker and Teacher
    /// fields of each data table.
    /// </summary>
    [SerializeField]
    private bool _isTeacher;

    [SerializeField]
    private bool _isCook;

    [SerializeField]
    private bool _isWorker;

    //最外层的AramatureComponent组件
    private UnityArmatureComponent _playerDB;

    /// <summary>
    /// Lets DesBell act only on the first SetClothes call.
    /// </summary>
    private bool _isBell = true;

    // Start is called before the first frame update
    void Start()
    {
        _playerDB = transform.GetComponentInChildren<UnityArmatureComponent>();

        if (_isTeacher)
            SetOccupation(2);

        if (_isCook)
            SetOccupation(0);


        if (_isWorker)
        {
            SetOccupation(1);
        }
    }

    /// <summary>
    /// 设置职业
    /// </summary>
    /// <param name="index"></param>
    private void SetOccupation(int index)
    {
        Singleton<AudioManager>.Instance.PlayEffect("出场");
        SetClothes(index);
        SetHat(index);
        // Each of the three calls replays the particle effect.
        SetHandpieces(index);
    }
    private void PlayTeXiao()
    {
        transform.GetComponentInChildren<ParticleSystem>().Play();
    }
    /// <summary>
    /// 衣服
    /// </summary>
    public void SetClothes(int type)
    {
        DesBell();
        PlayTeXiao();
        // Any other type changes no slots but still uses up the one-time bell step and plays the
        // effect.
        switch (type)
        {
            case 0://厨师
                for (int i = 0; i < _clothesDatas.Length; i++)
                {
                    // GetSlot finds the slot by the entry's name, and displayIndex picks which of
                    // its displays is shown.
                    _playerDB.armature.GetSlot(_clothesDatas[i].ClothesName).displayIndex = _clothesDatas[i].Cook;
                }
                break;
            case 1:
                for (int i = 0; i < _clothesDatas.Length; i++)
                {
                    _playerDB.armature.GetSlot(_clothesDatas[i].ClothesName).displayIndex = _clothesDatas[i].Worker;
                }
                break;
            case 2:
                for (int i = 0; i < _clothesDatas.Length; i++)
                {
                    _playerDB.armature.GetSlot(_clothesDatas[i].ClothesName).displayIndex = _clothesDatas[i].Teacher;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 头饰
    /// </summary>
    public void SetHat(int type)
    {
        PlayTeXiao();
        // Needs at least two hat entries: both slots are first set to fixed values, then the
        // switch overrides one of them.
        _playerDB.armature.GetSlot(_hatData[1].HatName).displayIndex = _hatData[0].Teacher;

        _playerDB.armature.GetSlot(_hatData[0].HatName).displayIndex = _hatData[1].Cook;
        switch (type)
        {
            case 0:
                // Types 0 and 1 change the slot named by entry 0; type 2 changes the slot named by
                // entry 1.
                _playerDB.armature.GetSlot(_hatData[0].HatName).displayIndex = _hatData[0].Cook;
                break;
            case 1:
                _playerDB.armature.GetSlot(_hatData[0].HatName).displayIndex = _hatData[0].Worker;
                break;
            case 2:
                _playerDB.armature.GetSlot(_hatData[1].HatName).displayIndex = _hatData[1].Teacher;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 手饰
    /// </summary>
    public void SetHandpieces(int type)
    {
        PlayTeXiao();
        switch (type)
        {
            case 0://厨师
                for (int i = 0; i < _handpiecesData.Length; i++)
                {
                    _playerDB.armature.GetSlot(_handpiecesData[i].HandpiecesName).displayIndex = _handpiecesData[i].Cook;
                }
                break;
            case 1:
                for (int i = 0; i < _handpiecesData.Length; i++)
                {
                    _playerDB.armature.GetSlot(_handpiecesData[i].HandpiecesName).displayIndex = _handpiecesData[i].Worker;
                }
                break;
            case 2:
                for (int i = 0; i < _handpiecesData.Length; i++)
                {
                    _playerDB.armature.GetSlot(_handpiecesData[i].HandpiecesName).displayIndex = _handpiecesData[i].Teacher;
                }
                break;
            default:
                break;
        }
    }

    private void DesBell()
    {
        if (!_isBell)
        {
            return;
        }
        _isBell = false;
        // Only an object with this exact name, which Unity gives to an instantiated clone, gets
        // both slots set to display index 3.
        if (gameObject.name == "鹿(Clone)")
        {
            _playerDB.armature.GetSlot("铃铛纹路").displayIndex = 3;
            _playerDB.armature.GetSlot("项圈").displayIndex = 3;
        }
    }
}

/// <summary>
/// Per slot, the display index to show for each occupation; serializable so the arrays can be
/// filled in the Inspector.
/// </summary>
[System.Serializable]
public class ClothesData
{
    public string ClothesName;//衣服的名称
    public int Cook;   //职业的皮肤
    public int Worker;
    public int Teacher;
}

/// <summary>
/// Same layout as ClothesData for hat slots; SetHat reads only entries 0 and 1.
/// </summary>
[System.Serializable]
public class HatData
{
    public string HatName;//帽子的名称
    public int Cook;   //职业的皮肤
    public int Worker;
    public int Teacher;
}
/// <summary>
/// Same layout as ClothesData for handpiece slots.
/// </summary>
[System.Serializable]
public class HandpiecesData
{
    public string HandpiecesName;//手饰的名称
    public int Cook;   //职业的皮肤
    public int Worker;
    public int Teacher;
}
