namespace TelbeRo.Properties
{
using System.Runtime.CompilerServices;

	[System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {

        // Fields
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;


	[MethodImpl(MethodImplOptions.NoInlining)]
        internal Resources()
        {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelbeRo.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
		[MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return resourceCulture;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Bitmap background_homepage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (global::System.Drawing.Bitmap)(ResourceManager.GetObject("background_homepage", resourceCulture));
            }
        }
        internal static global::System.Drawing.Bitmap background_homepage_jul2013_1 {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("background_homepage_jul2013_1", resourceCulture)));
		}
	}
        internal static global::System.Drawing.Bitmap background_homepage_jul2013_base {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {
			return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("background_homepage_jul2013_base", resourceCulture)));
		}
	}
    }
}
