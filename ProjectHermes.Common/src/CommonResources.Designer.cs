namespace ProjectHermes.Common {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CommonResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ProjectHermes.Common.CommonResources", typeof(CommonResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        public static string DiaperDirty {
            get {
                return ResourceManager.GetString("DiaperDirty", resourceCulture);
            }
        }
        
        public static string DiaperDry {
            get {
                return ResourceManager.GetString("DiaperDry", resourceCulture);
            }
        }
        
        public static string DiaperWet {
            get {
                return ResourceManager.GetString("DiaperWet", resourceCulture);
            }
        }
        
        public static string DiaperWetAndDirty {
            get {
                return ResourceManager.GetString("DiaperWetAndDirty", resourceCulture);
            }
        }
        
        public static string MilkType_Both {
            get {
                return ResourceManager.GetString("MilkType_Both", resourceCulture);
            }
        }
        
        public static string MilkType_BreastMilk {
            get {
                return ResourceManager.GetString("MilkType_BreastMilk", resourceCulture);
            }
        }
        
        public static string MilkType_Formula {
            get {
                return ResourceManager.GetString("MilkType_Formula", resourceCulture);
            }
        }
        
        public static string MilkType_Unknown {
            get {
                return ResourceManager.GetString("MilkType_Unknown", resourceCulture);
            }
        }
    }
}
