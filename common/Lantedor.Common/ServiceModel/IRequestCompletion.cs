using System;

namespace Lantedor.ServiceModel
{
    /// <summary>Where a service answers a request once it has the answer: a response or an error.</summary>
    public interface IRequestCompletion<in T>
    {
        void SetResponse(T response);
        void SetError(Exception error);
    }
}
