using System.Collections.Generic;

namespace YCOM.Support
{
    /// <summary>
    /// A list whose BufferAdd and BufferRemove wait until ApplyBuffers, so it can be changed while
    /// it is enumerated. Adds are applied before removes.
    /// </summary>
    public class BufferedList<T> : List<T>
    {
        private List<T> addBuffer = new List<T>();
        private List<T> removeBuffer = new List<T>();

        public void BufferAdd(T item)
        {
            addBuffer.Add(item);
        }

        public void BufferRemove(T item)
        {
            removeBuffer.Add(item);
        }

        public void ApplyBuffers()
        {
            AddRange(addBuffer);
            foreach (T item in removeBuffer)
                Remove(item);
            addBuffer.Clear();
            removeBuffer.Clear();
        }

        /// <summary>
        /// The count the list will have once the buffers are applied.
        /// </summary>
        public int TotalCount()
        {
            List<T> after = new List<T>(this);
            after.AddRange(addBuffer);
            foreach (T item in removeBuffer)
                after.Remove(item);
            return after.Count;
        }
    }
}
