using System;
using Microsoft.Ccr.Core;
using System.Collections.Generic;
using System.Net.Sockets;

using EvmeBex;
using Cameras.Common;
using Cameras.Common.Parameters;

using UnitDriverCommon;
using UnitDriverBase;

namespace EvmeBex.HttpPageRetriever
{
    // just a wrapper for a mutable Guid for easy passing to IEnumerator 
    public class GuidWrapper
    {
        /// <summary> Gets or sets the uID. </summary>
        public Guid Guid { get; set; }

        /// <summary> Constructor. </summary>
        public GuidWrapper()
        {
            // Holds the empty GUID until a retriever fills it in.
            Guid = new Guid();
        }
    }
}
