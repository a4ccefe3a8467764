using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Hosts the coroutines of a manager that is not a MonoBehaviour itself.
    /// </summary>
    public class CoroutineRunner : MonoBehaviour
    {
    }
}
