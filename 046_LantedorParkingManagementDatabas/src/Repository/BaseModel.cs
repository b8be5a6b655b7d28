/*
 * Base entity type that carries the Guid Id that repositories fill in after an insert.
 */
using System;

namespace Lantedor.ParkingManagement.Database.Repository
{
    public class BaseModel
    {
        public virtual System.Guid Id { get; set; }
    }
}
