using System;

namespace Utils
{
    /// <summary>
    /// A typed weak reference for cached images: Target is null once the object is collected.
    /// </summary>
    public class WeakReference<T> where T : class
    {
        private readonly System.WeakReference reference;

        public WeakReference(T target)
        {
            reference = new System.WeakReference(target);
        }

        public T Target
        {
            get { return reference.Target as T; }
            set { reference.Target = value; }
        }

        public bool IsAlive
        {
            get { return reference.IsAlive; }
        }
    }
}
