/*
 * Exposes the serialized DBy value through a getter.
 */
using UnityEngine;

public class MiniWaterPipeLevel : MonoBehaviour
{
    public float DBy;

    public float GetDBy()
    {
        return DBy;
    }
}
