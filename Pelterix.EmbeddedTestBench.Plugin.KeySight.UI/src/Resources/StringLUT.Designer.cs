namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Resources {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class StringLUT {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringLUT() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Resources.StringLUT", typeof(StringLUT).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string EXEC_CommFailed {
            get {
                return ResourceManager.GetString("EXEC_CommFailed", resourceCulture);
            }
        }

        public static string EXEC_NoHardware {
            get {
                return ResourceManager.GetString("EXEC_NoHardware", resourceCulture);
            }
        }

        public static string ExportHeadlineModuleFormat {
            get {
                return ResourceManager.GetString("ExportHeadlineModuleFormat", resourceCulture);
            }
        }

        public static string ExportTableHeaderChannel {
            get {
                return ResourceManager.GetString("ExportTableHeaderChannel", resourceCulture);
            }
        }

        public static string ExportTableHeaderStatus {
            get {
                return ResourceManager.GetString("ExportTableHeaderStatus", resourceCulture);
            }
        }

        public static string HWTYPE_Mux34970_Description {
            get {
                return ResourceManager.GetString("HWTYPE_Mux34970_Description", resourceCulture);
            }
        }

        public static string HWTYPE_Mux34970_DisplayName {
            get {
                return ResourceManager.GetString("HWTYPE_Mux34970_DisplayName", resourceCulture);
            }
        }

        public static string HWTYPE_PROPERTY_ComPortName_Description {
            get {
                return ResourceManager.GetString("HWTYPE_PROPERTY_ComPortName_Description", resourceCulture);
            }
        }

        public static string HWTYPE_PROPERTY_ComPortName_DisplayName {
            get {
                return ResourceManager.GetString("HWTYPE_PROPERTY_ComPortName_DisplayName", resourceCulture);
            }
        }

        public static string HWTYPE_PROPERTY_ModuleConfig_Description {
            get {
                return ResourceManager.GetString("HWTYPE_PROPERTY_ModuleConfig_Description", resourceCulture);
            }
        }

        public static string HWTYPE_PROPERTY_ModuleConfig_DisplayName {
            get {
                return ResourceManager.GetString("HWTYPE_PROPERTY_ModuleConfig_DisplayName", resourceCulture);
            }
        }

        public static string ModuleIndexIsNegative {
            get {
                return ResourceManager.GetString("ModuleIndexIsNegative", resourceCulture);
            }
        }

        public static string Mux34970AChannelEditor_CloseAll {
            get {
                return ResourceManager.GetString("Mux34970AChannelEditor_CloseAll", resourceCulture);
            }
        }

        public static string Mux34970AChannelEditor_OpenAll {
            get {
                return ResourceManager.GetString("Mux34970AChannelEditor_OpenAll", resourceCulture);
            }
        }

        public static string Mux34970AChannelEditor_Warning {
            get {
                return ResourceManager.GetString("Mux34970AChannelEditor_Warning", resourceCulture);
            }
        }

        public static string Mux34970AModuleConfigEditor_AddModule {
            get {
                return ResourceManager.GetString("Mux34970AModuleConfigEditor_AddModule", resourceCulture);
            }
        }

        public static string Mux34970AModuleConfigEditor_Channels {
            get {
                return ResourceManager.GetString("Mux34970AModuleConfigEditor_Channels", resourceCulture);
            }
        }

        public static string Mux34970AModuleConfigEditor_Modules {
            get {
                return ResourceManager.GetString("Mux34970AModuleConfigEditor_Modules", resourceCulture);
            }
        }

        public static string Mux34970AModuleConfigEditor_NumberOfChannels {
            get {
                return ResourceManager.GetString("Mux34970AModuleConfigEditor_NumberOfChannels", resourceCulture);
            }
        }

        public static string Mux34970AModuleConfigEditor_RemoveModule {
            get {
                return ResourceManager.GetString("Mux34970AModuleConfigEditor_RemoveModule", resourceCulture);
            }
        }

        public static string STEP_ChangeMuxChannels_Description {
            get {
                return ResourceManager.GetString("STEP_ChangeMuxChannels_Description", resourceCulture);
            }
        }

        public static string STEP_ChangeMuxChannels_DisplayName {
            get {
                return ResourceManager.GetString("STEP_ChangeMuxChannels_DisplayName", resourceCulture);
            }
        }

        public static string STEP_CloseKeysightComPort_Description {
            get {
                return ResourceManager.GetString("STEP_CloseKeysightComPort_Description", resourceCulture);
            }
        }

        public static string STEP_CloseKeysightComPort_DisplayName {
            get {
                return ResourceManager.GetString("STEP_CloseKeysightComPort_DisplayName", resourceCulture);
            }
        }

        public static string STEP_GetMuxChannelStatusStep_Description {
            get {
                return ResourceManager.GetString("STEP_GetMuxChannelStatusStep_Description", resourceCulture);
            }
        }

        public static string STEP_GetMuxChannelStatusStep_DisplayName {
            get {
                return ResourceManager.GetString("STEP_GetMuxChannelStatusStep_DisplayName", resourceCulture);
            }
        }

        public static string STEP_OpenKeysightComPort_Description {
            get {
                return ResourceManager.GetString("STEP_OpenKeysightComPort_Description", resourceCulture);
            }
        }

        public static string STEP_OpenKeysightComPort_DisplayName {
            get {
                return ResourceManager.GetString("STEP_OpenKeysightComPort_DisplayName", resourceCulture);
            }
        }

        public static string STEP_PROP_ChangeMuxChannels_Banks_Description {
            get {
                return ResourceManager.GetString("STEP_PROP_ChangeMuxChannels_Banks_Description", resourceCulture);
            }
        }

        public static string STEP_PROP_ChangeMuxChannels_Banks_DisplayName {
            get {
                return ResourceManager.GetString("STEP_PROP_ChangeMuxChannels_Banks_DisplayName", resourceCulture);
            }
        }

        public static string STEP_PROP_ChangeMuxChannels_MuxHardware_Description {
            get {
                return ResourceManager.GetString("STEP_PROP_ChangeMuxChannels_MuxHardware_Description", resourceCulture);
            }
        }

        public static string STEP_PROP_ChangeMuxChannels_MuxHardware_DisplayName {
            get {
                return ResourceManager.GetString("STEP_PROP_ChangeMuxChannels_MuxHardware_DisplayName", resourceCulture);
            }
        }

        public static string STEP_PROP_GetMuxChannelStatusStep_MuxHardware_Description {
            get {
                return ResourceManager.GetString("STEP_PROP_GetMuxChannelStatusStep_MuxHardware_Description", resourceCulture);
            }
        }

        public static string STEP_PROP_GetMuxChannelStatusStep_MuxHardware_DisplayName {
            get {
                return ResourceManager.GetString("STEP_PROP_GetMuxChannelStatusStep_MuxHardware_DisplayName", resourceCulture);
            }
        }

        public static string STEP_STATUS_GetMuxChannelStatusStep_Initializing {
            get {
                return ResourceManager.GetString("STEP_STATUS_GetMuxChannelStatusStep_Initializing", resourceCulture);
            }
        }

        public static string STEP_STATUS_GetMuxChannelStatusStep_Pass {
            get {
                return ResourceManager.GetString("STEP_STATUS_GetMuxChannelStatusStep_Pass", resourceCulture);
            }
        }

        public static string STEP_STATUS_GetMuxChannelStatusStep_RetrieveStatus {
            get {
                return ResourceManager.GetString("STEP_STATUS_GetMuxChannelStatusStep_RetrieveStatus", resourceCulture);
            }
        }

        public static string STEP_STATUS_GetMuxChannelStatusStep_Shutdown {
            get {
                return ResourceManager.GetString("STEP_STATUS_GetMuxChannelStatusStep_Shutdown", resourceCulture);
            }
        }

        public static string TestStep_CloseKeysightComPortStep_Export_MuxHardwareTypeName {
            get {
                return ResourceManager.GetString("TestStep_CloseKeysightComPortStep_Export_MuxHardwareTypeName", resourceCulture);
            }
        }

        public static string TestStep_GetMuxChannelStatusStep_Export_ModulesCount {
            get {
                return ResourceManager.GetString("TestStep_GetMuxChannelStatusStep_Export_ModulesCount", resourceCulture);
            }
        }
    }
}
