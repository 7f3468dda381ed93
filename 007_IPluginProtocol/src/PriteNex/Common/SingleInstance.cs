/*
 * Lazily creates one T per closed generic type with double-checked locking: the outer null test
 * skips the lock once the instance exists, and the inner test stops two threads from both
 * constructing it.
 */
namespace PriteNex.Common
{
    /// <summary>
    /// 该类下的子类必须是线程安全的
    /// </summary>
    public class SingleInstance<T> where T : class, new()
    {
        static readonly object _lock = new object();
        static T Instance = default(T);
        public static T GetInstance()
        {
            if (Instance == null)
            {
                lock (_lock)
                {
                    if (Instance == null)
                    {
                        Instance = new T();
                    }
                }
            }

            return Instance;
        }
    }
}
