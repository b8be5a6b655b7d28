// Written from its caller (MapCruncher): a page of a map's background document, numbered from 1.
namespace Lantedor.Platform.Interfaces.Maps
{
    public sealed class DocumentPage
    {
        public DocumentPage(int pageNumber)
        {
            PageNumber = pageNumber;
        }

        public int PageNumber { get; private set; }
    }
}
