namespace PelroZa
{
    /// <summary>
    /// Handle of a started coroutine, handed back to the manager to pause, resume or stop it.
    /// </summary>
    public interface ICoroutineID
    {
    }
}
