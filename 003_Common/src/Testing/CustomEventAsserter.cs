namespace Common.Testing
{
    using System;

    /// <summary>
    /// Generic EventArgs asynchronous test recorder and checker.
    /// </summary>
    /// <typeparam name="T">Specific EventArgs type to record and check.</typeparam>
    public class CustomEventAsserter<T> : EventAsserter<T> where T : EventArgs
    {
        /// <summary>
        /// This method should be:
        /// * public or internal.
        /// * have exactly two parameters where:
        /// * the first parameter is sender (of type object).
        /// * the second parameter is the eventargs (must be of type System.EventArgs or inherit from it).
        /// * be defined as void.
        /// </summary>
        /// <param name="sender">Sender instance.</param>
        /// <param name="e">Event args instance.</param>
        public void Handler(object sender, T e) => EventHandlerImplementation(sender, e);
    }
}
