
namespace Lantedor.AccessControl.Domain.Strategies
{
    public class PeopleCountRecord
    {
    }
}
