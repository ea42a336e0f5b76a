namespace Common.Mediating
{
    /// <summary>
    /// Marks a notification that is published through the <see cref="IMediator"/>.
    /// </summary>
    public interface IMediatorData
    {
    }
}
