namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    public static class CommunicationClients
    {
        /// <summary>A client for the controller the parameters name; it connects on ConnectVertXAsync.</summary>
        public static ICommunicationClient CreateCommunicationClient(ConnectionParams parameters)
        {
            return new CommunicationClient(parameters);
        }
    }
}
