namespace DalraVan.HttpPageRetriever
{
    /// <summary>
    /// Перечисление возможных действий в запросе
    /// </summary>
    internal enum QuaretiaMsgAction
    {
        /// <summary>
        /// Неопределённое действие
        /// </summary>
        NoAction = 0, 

        /// <summary>
        /// Получение текущих параметров
        /// </summary>
        GetParams = 1, 

        /// <summary>
        /// Pan-tilt-zoom command; requests go to the PTZ path.
        /// </summary>
        Ptz = 2
    }
}
