// Written from its callers in 039 (the credential enrolment gives each credential it creates the template's custom
// field values): an entity that holds custom field values.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface ICustomFieldEntity : IBOEntity
    {
    }
}
