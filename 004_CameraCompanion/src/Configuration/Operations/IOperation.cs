/*
 * Defines described operations run asynchronously on a subject, optionally with a result; T is
 * contravariant, so an operation on a base type can serve where one on a derived type is expected.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.Operations
{
    public interface IOperation
    {
        string Description { get; }
    }
    
    public interface IOperation<in T> : IOperation
    {
        Task RunAsync(T subject);
    }

    public interface IOperation<in T, TResult> : IOperation
    {
        Task<TResult> RunAsync(T subject);
    }
}
