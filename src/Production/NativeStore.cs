/*
 * Declares a public class that has no members or behavior.
 */
namespace DalraVo.TransportLayer.Production
{
    public class NativeStore
    {
    }
}
