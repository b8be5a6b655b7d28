/*
 * Declares an empty serializable exception for using OpenMP with several AppDomains.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;

namespace b
{
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : 
        Exception
    {
        /// <summary>
        /// This protected constructor lets the [Serializable] exception be rebuilt from serialized
        /// data.
        /// </summary>
        protected OpenMPWithMultipleAppdomainsException(System.Runtime.Serialization.SerializationInfo info,
                                                        System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public OpenMPWithMultipleAppdomainsException ()
        {
        }
    }
}
