namespace DalraVo.SDK.Scripts
{
    /// <summary>
    /// The ad manager a game talks to.
    /// </summary>
    public interface IAdManager
    {
    }
}
