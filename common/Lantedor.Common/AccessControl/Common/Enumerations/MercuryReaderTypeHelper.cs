// Written from its callers in 039 (the Mercury reader settings list the reader kinds an interface module takes). Which
// kinds each interface kind takes is not in the checkout: every kind is offered for every interface.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.Synergis.Common.Config.Enumerations;

namespace Lantedor.AccessControl.Common.Enumerations
{
    public static class MercuryReaderTypeHelper
    {
        /// <summary>The reader kinds offered for a reader on a module of that kind, in their order.</summary>
        public static ObservableCollection<MercuryReaderType> GetSupportedReaderTypeForInterface(AccessControlInterfaceType interfaceType)
        {
            return new ObservableCollection<MercuryReaderType>(Enum.GetValues(typeof(MercuryReaderType)).Cast<MercuryReaderType>());
        }
    }
}
