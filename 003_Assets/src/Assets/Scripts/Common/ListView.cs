using System.Collections.Generic;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// A list that is added to and read by index.
    /// </summary>
    public class ListView<T>
    {
        private readonly List<T> m_Items = new List<T>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public T this[int index]
        {
            get { return m_Items[index]; }
        }

        public void Add(T item)
        {
            m_Items.Add(item);
        }
    }
}
