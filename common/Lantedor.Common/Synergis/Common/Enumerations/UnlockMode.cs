// Written from 039's callers (the elevator's access page): what an unlock schedule of an elevator's floors does.
// Only distinct values are needed; the numbers are not known.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum UnlockMode
    {
        Default = 0,
        Exception,
        DenyAccess,
    }
}
