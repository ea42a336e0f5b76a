// Stand-in for the maker's Axis.Core task extensions: Catch().Exception<T>(handler) where the handler
// returns a value (callers set a TaskCompletionSource and return its TrySet... result); the value is dropped.
namespace System
{
    using System.Threading.Tasks;

    public partial class TaskCatch
    {
        public Task Exception<TException>(Func<TException, bool> handler)
            where TException : Exception
        {
            return Exception<TException>(e => { handler(e); });
        }
    }
}
