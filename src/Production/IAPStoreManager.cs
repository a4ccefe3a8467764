namespace DalraVo.TransportLayer.Production
{
    public class IAPStoreManager
    {
        #region Initialization
        /// <summary>
        /// Loads the saved purchase statuses of the catalog.
        /// </summary>
        public void Initialize(CoroutineRunner coroutineRunner, IAPServerValidatorSettings serverValidatorSettings, IAPStoreCatalog storeCatalog)
        {
            storeCatalog.Initialize();
        }
        #endregion
    }
}
