// Stand-in for the maker's Axis.Vapix recorder API: a recorder answer, its status and, for the
// two-argument form, its data.
namespace Axis.Vapix.Nvr
{
    public class NvrResponse<TStatus>
    {
        public NvrResponse(TStatus status)
        {
            Status = status;
        }

        public TStatus Status { get; }
    }

    public class NvrResponse<TStatus, TData> : NvrResponse<TStatus>
    {
        public NvrResponse(TStatus status, TData data) : base(status)
        {
            Data = data;
        }

        public TData Data { get; }
    }
}
