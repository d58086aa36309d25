/*
 * Generic MonoBehaviour base that keeps the first awakened component of type T in a static slot,
 * runs Init once for it, and keeps its GameObject across scene loads.
 */
using UnityEngine;

/*! @brief 单例的基类.
 * \ingroup 平台无关系统
 *
 */
public class DLSingleton<T> : MonoBehaviour where T : MonoBehaviour
{

    protected static T _instance = null;

    public static T Instance
    {
        get
        {
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (_instance == null)
        {

            // Later copies leave _instance unchanged and skip Init, but they still persist across
            // loads.
            _instance = this as T;
            Init();
        }

        DontDestroyOnLoad(gameObject);
    }

    protected static void Destroy()
    {
        _instance = null;
    }

    protected virtual void Init()
    {

    }

    protected virtual void OnApplicationQuit()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    public static bool IsAlive
    {
        get
        {
            return _instance != null;
        }
    }
}
