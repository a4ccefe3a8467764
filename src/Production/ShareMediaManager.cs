/*
 * Declares a public class that has no fields, methods or behavior.
 */
namespace DalraVo.TransportLayer.Production
{
    public class ShareMediaManager
    {
    }
}
