/*
 * Delegate type for a callback that receives only the sender object.
 */
namespace OnSSIService
{
    public delegate void CallAsyncMethodHandler(object sender);

}
