#pragma warning disable 1591

namespace LorneTix.Passenger.Droid {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
        
        public class Xml {
            
            // aapt resource value: 2131230720
            public const int file_paths = 2131230720;
            
            // aapt resource value: 2131230721
            public const int xamarin_essentials_fileprovider_file_paths = 2131230721;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
