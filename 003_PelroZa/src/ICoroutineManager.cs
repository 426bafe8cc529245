/*
 * Declares a callback type that receives an ICoroutineID and is named as a coroutine finalizer.
 */
namespace PelroZa
{

    public delegate void CoroutineFinalizer( ICoroutineID id );
}
