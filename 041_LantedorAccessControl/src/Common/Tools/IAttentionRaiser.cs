using System.Linq;

namespace Lantedor.AccessControl.Common.Tools
{
    /// <summary>
    /// If something unexpected occurs, instead of throwing or popping a msg box up, use this for production
    /// monitoring/debugging purposes.
    /// </summary>
    public interface IAttentionRaiser
    {
        /// <param name="context">Information that helps narrow down where the problem comes from.</param>
        /// <param name="message">Precise recommendation on what developer should check as soon as warning appears.</param>
        void Raise(object context, string message);
    }
}
