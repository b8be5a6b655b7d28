// Written from its callers in 054 (the camera timeline's recorded sequences).
namespace Lantedor.Sentinel.Common.DataSet
{
    public partial class VideoSequenceDataSet : System.Data.DataSet
    {
        public partial class SequencesDataTable : System.Data.DataTable
        {
        }
    }
}
