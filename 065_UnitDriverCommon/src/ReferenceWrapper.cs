/*
 * Wraps a value in one object whose Reference property every holder can reassign.
 */
namespace UnitDriverCommon
{
    public class ReferenceWrapper<T>
    {
        public ReferenceWrapper(T reference)
        {
            Reference = reference;
        }

        public T Reference { get; set; }
    }
}
