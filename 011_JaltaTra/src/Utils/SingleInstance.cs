/*
 * Lazily creates one shared T for each closed generic type; the second null check inside the lock
 * stops two racing threads from each creating an instance.
 */
namespace JaltaTra.Utils
{
    public class SingleInstance<T> where T : class, new()
    {
        private static readonly object _lock = new object();
        private static T Instance = null;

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
