/// <summary>
/// 普通单例: a plain class, made with new on first use.
/// </summary>
public class SingletonNormal<T> where T : class, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }
}
