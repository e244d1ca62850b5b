namespace Core
{
    /// <summary>
    /// One instance per T, built with the parameterless constructor the first time Instance is
    /// read.
    /// </summary>
    public static class Singleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }
}
