/*
 * Instance builds one T with its parameterless constructor on first read and then keeps returning
 * it.
 */
namespace Summoner
{
    public class SingletonC<T> where T : class, new()
    {
        private static T _instance = default(T);

        public static T Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }
}
