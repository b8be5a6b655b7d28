// Written from its callers in 048 (the tile engine).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Windows.Data.Layouts
{
    public class FieldLayoutSerializationData : PageLayoutBaseSerializationData { }
}
