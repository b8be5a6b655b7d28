namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.DataTypes
{
    /// <summary>The outcome of a controller call: a value, or the reason it failed.</summary>
    public abstract class SuccessFailure<TSuccess, TFailure>
    {
        private SuccessFailure()
        {
        }

        public sealed class Success : SuccessFailure<TSuccess, TFailure>
        {
            public Success(TSuccess item)
            {
                Item = item;
            }

            public TSuccess Item { get; private set; }
        }
    }
}
