//! Plain lazy singleton (tables, managers).
public abstract class Singleton<T> where T : class, new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Created on first access, through T's parameterless constructor.
            if (null == instance)
                instance = new T();
            return instance;
        }
    }
}
