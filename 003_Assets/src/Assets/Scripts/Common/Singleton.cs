namespace Assets.Scripts.Common
{
    /// <summary>
    /// A plain class with one instance, made on first use.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T s_Instance;

        public static T instance
        {
            get { return s_Instance ?? (s_Instance = new T()); }
        }
    }
}
