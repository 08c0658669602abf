using UnityEngine;
using DragonBones;

public class test : MonoBehaviour {

    [SerializeField]
    private DragonBones.UnityArmatureComponent _DB;

    private int index;

    /// <summary>
    /// Four slots are reserved, but only the first two are assigned here.
    /// </summary>
    private Slot[] _slotDB = new Slot[4];

    // Use this for initialization
    void Start()
    {
        //设置插槽的名字和需要替换的皮肤
        _slotDB[0] = _DB.armature.GetSlot("烘焙师猫身体");
        _slotDB[1] = _DB.armature.GetSlot("烘焙师猫右手臂");
        // Arguments are data name, armature name, slot name, display name, then the slot that
        // receives the display.
        UnityFactory.factory.ReplaceSlotDisplay("CatDressUp", "armatureName", "烘焙师猫身体", "老师猫身体",_slotDB[0]);
        UnityFactory.factory.ReplaceSlotDisplay("CatDressUp", "armatureName", "烘焙师猫右手臂", "老师右手袖",_slotDB[1]);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
