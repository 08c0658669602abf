using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The canvas's mask: hands out its GraphicRaycaster, so that scripts can tell a tap on UI.
/// </summary>
public class UIObjectMask : MonoBehaviour
{
    public static UIObjectMask Instance;

    public GraphicRaycaster GraphicRaycaster
    {
        get { return GetComponent<GraphicRaycaster>(); }
    }

    private void Awake()
    {
        Instance = this;
    }
}
