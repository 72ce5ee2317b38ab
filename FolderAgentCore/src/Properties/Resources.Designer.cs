namespace FolderAgentCore.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("FolderAgentCore.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        public static System.Drawing.Bitmap Add {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Add", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap Unknown {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Unknown", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap Top {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Top", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap MoveUp {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("MoveUp", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap Down {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Down", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap Bottom {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Bottom", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap cut {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("cut", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap copy {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("copy", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap paste {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("paste", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap Undo {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Undo", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap Redo {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Redo", resourceCulture))); }
        }
        
        public static System.Drawing.Bitmap DeleteButton1 {
            get { return ((System.Drawing.Bitmap)(ResourceManager.GetObject("DeleteButton1", resourceCulture))); }
        }
    }
}
