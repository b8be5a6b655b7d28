namespace Lantedor.ServiceModel.ServiceInterfaces
{
    /// <summary>The contract a hosted service is reached by through the portal.</summary>
    public interface ILantedorService
    {
    }
}
