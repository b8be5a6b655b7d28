using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    // The privileges that 049's action selection checks, written from that caller.
    public partial struct Privilege
    {
        /// <summary>Changing what a Security Desk tile shows.</summary>
        public static readonly Privilege ChangeTileContext = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2c01"));
        /// <summary>Displaying an entity in a Security Desk.</summary>
        public static readonly Privilege DisplayEntityInSecurityDesk = new Privilege(new Guid("7f5b2c3e-2b1f-4d8e-9a61-0c4d1e8f2c02"));
    }
}
