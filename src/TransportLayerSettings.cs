using UnityEngine;

using DalraVo.TransportLayer.Production;

namespace DalraVo.TransportLayer
{
    public class TransportLayerSettings : ScriptableObject
    {
        static readonly string TransportLayerSettingsAssetName = "TransportLayerSettings";
        static readonly string TransportLayerSettingsPath = "DalraVo/TransportLayer/Resources";
        static readonly string TransportLayerSettingsAssetExtension = ".asset";

        private static TransportLayerSettings instance;

        public static bool Logging
        {
            get { return Instance.logging; }
            set { if (Instance.logging != value) { Instance.logging = value; DirtyEditor(); } }
        }

        public static bool Production
        {
            get { return Instance.production; }
            set { if (Instance.production != value) { Instance.production = value; DirtyEditor(); } }
        }

        [SerializeField]
        bool logging = true;

        [SerializeField]
        bool production = true;

        private static TransportLayerSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load(TransportLayerSettingsAssetName) as TransportLayerSettings;

                    if (instance == null)
                    {
                        instance = CreateInstance<TransportLayerSettings>();
                    }
                }

                return instance;
            }
        }

        public static void SettingsChanged()
        {
            DirtyEditor();
        }

        static void DirtyEditor()
        {
            #if UNITY_EDITOR
            if (Instance != null)
            {
                UnityEditor.EditorUtility.SetDirty(Instance);
            }

            AdManager.EditorInitialize();
            AnalyticManager.EditorInitialize();
            AppTrackingManager.EditorInitialize();
            #endif
        }
    }
}
