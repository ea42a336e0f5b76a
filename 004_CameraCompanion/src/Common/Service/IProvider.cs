/*
 * Declares a factory that creates a T2 from a T1, contravariant in T1 and covariant in T2.
 */
namespace CameraCompanion.Common.Service
{
    public interface IProvider<in T1, out T2>
    {
        T2 Create(T1 argument);
    }
}
