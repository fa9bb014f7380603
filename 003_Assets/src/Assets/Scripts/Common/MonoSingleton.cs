using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// A MonoBehaviour with one instance: the one in the scene, or a new GameObject made on first
    /// use. Init runs once, when the instance wakes or is first used.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_Instance;
        private bool m_Inited;

        public static T instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<T>();
                    if (s_Instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        s_Instance = go.AddComponent<T>();
                    }
                    MonoSingleton<T> singleton = s_Instance as MonoSingleton<T>;
                    if (singleton != null)
                        singleton.DoInit();
                }
                return s_Instance;
            }
        }

        protected virtual void Awake()
        {
            if (s_Instance == null)
                s_Instance = this as T;
            if (s_Instance == (object)this)
                DoInit();
        }

        protected virtual void OnDestroy()
        {
            if (s_Instance == (object)this)
                s_Instance = null;
        }

        protected virtual void Init()
        {
        }

        private void DoInit()
        {
            if (m_Inited)
                return;
            m_Inited = true;
            Init();
        }
    }
}
