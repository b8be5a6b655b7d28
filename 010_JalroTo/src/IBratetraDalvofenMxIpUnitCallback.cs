/*
 * Callback contract for MxIP replies: a unit GUID getter plus an iterator handler run for each
 * response.
 */
namespace JalroTo
{
    internal interface IBratetraDalvofenMxIpUnitCallback
    {
        System.Guid GetUnitGuid();

        System.Collections.Generic.IEnumerator<Microsoft.Ccr.Core.ITask> OnReceiveMxIpMessage(JalroTo.Messages.BratetraDalvofenMxIpResponseMsg msg);
    }
}
