namespace DalraVan.HttpPageRetriever
{
    using UnitDriverBase;

    /// <summary>
    /// Ответное сообщение для драйвера камеры
    /// </summary>
    internal class QuaretiaHttpResponseMsg : HttpResponseMsg
    {
        /// <summary>
        /// Список значений параметров из ответа
        /// </summary>
        private readonly QuaretiaValuePairList m_paramsList;

        /// <summary>
        /// Список значений параметров из ответа
        /// </summary>
        public QuaretiaValuePairList ParamsList
        {
            get
            {
                return this.m_paramsList;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public QuaretiaHttpResponseMsg()
        {
            // The list is created once here and exposed read-only, so the parser always has a
            // non-null list to add to.
            m_paramsList = new QuaretiaValuePairList();
        }

        /// <summary>
        /// Добавить значение интересующего нас параметра
        /// </summary>
        /// <param name="param">
        /// интересующий параметр
        /// </param>
        /// <param name="value">
        /// Значение параметра
        /// </param>
        public void Add(QuaretiaMsgParam param, string value)
        {
            // Appends unconditionally; the same parameter may appear more than once.
            m_paramsList.Add(QuaretiaValuePairBuilder.Build(param, value));
        }

        /// <summary>
        /// Проверка на то, что параметр уже добавлялся в параметры
        /// </summary>
        /// <param name="param">
        /// Проверяемый параметр
        /// </param>
        public bool Contains(QuaretiaMsgParam param)
        {
            return m_paramsList.Find(param) != null;
        }

        /// <summary>
        /// Добавить или обновить значение интересующего нас параметра
        /// </summary>
        /// <param name="param">
        /// Интересующий параметр
        /// </param>
        /// <param name="value">
        /// Значение параметра
        /// </param>
        public void UpdateOrAdd(QuaretiaMsgParam param, string value)
        {
            // Replaces an existing entry for this parameter, so only one value is kept.
            m_paramsList.UpdateOrAdd(QuaretiaValuePairBuilder.Build(param, value));
        }
    }
}
