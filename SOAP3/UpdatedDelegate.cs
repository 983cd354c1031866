namespace SOAP3
{
    public delegate void UpdatedDelegate();

    /// <summary>
    /// A control that reports a change of its selection through its updated event.
    /// </summary>
    public interface UpdatedDelegateInterface
    {
        event UpdatedDelegate updated;
    }
}
