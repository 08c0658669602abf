using UnityEngine;

/// <summary>
/// The same MonoBehaviour singleton as SingletonMono, under the name that AudioManager uses.
/// </summary>
public class Singleton<T> : SingletonMono<T> where T : MonoBehaviour
{
}
