/*
 * An empty editor-creatable asset that the TransportLayer takes as its IAP server validator
 * settings.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [CreateAssetMenu(fileName = "CGIAPServerValidatorSettings", menuName = "DalraVo/TransportLayer/Create IAPServerValidatorSettings", order = 9)]
    public class IAPServerValidatorSettings : ScriptableObject
    {
    }
}
