/*
 * Empty type that coroutine iterators yield; null and WaitForUpdate values are both used.
 */
namespace PelroZa
{
    public class YieldAction
    {
    }
}
