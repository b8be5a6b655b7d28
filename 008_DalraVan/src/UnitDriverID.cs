namespace DalraVan
{
    /// <summary>
    /// The trace names (DebugTrace's unitName) the driver's PTZ classes log under; the Quaretia
    /// units trace as "Quaretia", the driver's own name.
    /// </summary>
    internal static class UnitDriverID
    {
        public const string Quaretia = DalraVan.UnitDriverName;
    }
}
