namespace System
{
    /// <summary>
    /// Extensions for <see cref="Action"/>
    /// </summary>
    public static class Actions
    {
        /// <summary>
        /// Executes an empty method.
        /// </summary>
        public static void DoNothing()
        {
        }

        /// <summary>
        /// Executes an empty method with a value on it.
        /// </summary>
        /// <typeparam name="T"> Data type of the value in the method signature. </typeparam>
        /// <param name="value"> The value of the method signature. </param>
        public static void DoNothing<T>(T value)
        {
        }
    }
}
