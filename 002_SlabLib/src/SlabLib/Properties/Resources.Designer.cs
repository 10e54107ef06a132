using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ComponentModel;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Drawing;

namespace SlabLib.Properties
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	public class Resources
	{
		static ResourceManager resourceMan;
		static CultureInfo resourceCulture;

		internal Resources ()
		{
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new ResourceManager ("SlabLib.Properties.Resources", typeof (Resources).Assembly);
				return resourceMan;
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public static CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		public static Bitmap Calibration_Gray128px {
			get {
				return (Bitmap)ResourceManager.GetObject ("Calibration_Gray128px", resourceCulture);
			}
		}

		public static Bitmap Calibration_Green128px {
			get {
				return (Bitmap)ResourceManager.GetObject ("Calibration_Green128px", resourceCulture);
			}
		}

		public static Bitmap Calibration_Orange128px {
			get {
				return (Bitmap)ResourceManager.GetObject ("Calibration_Orange128px", resourceCulture);
			}
		}

		public static Bitmap Calibration_Red128px {
			get {
				return (Bitmap)ResourceManager.GetObject ("Calibration_Red128px", resourceCulture);
			}
		}

		public static Bitmap Calibration_Yellow128px {
			get {
				return (Bitmap)ResourceManager.GetObject ("Calibration_Yellow128px", resourceCulture);
			}
		}

		public static Bitmap Cancel {
			get {
				return (Bitmap)ResourceManager.GetObject ("Cancel", resourceCulture);
			}
		}

		public static Bitmap Cancel16d {
			get {
				return (Bitmap)ResourceManager.GetObject ("Cancel16d", resourceCulture);
			}
		}

		public static Bitmap CloseBottomPanel {
			get {
				return (Bitmap)ResourceManager.GetObject ("CloseBottomPanel", resourceCulture);
			}
		}

		public static Bitmap CloseBottomPanelSmall {
			get {
				return (Bitmap)ResourceManager.GetObject ("CloseBottomPanelSmall", resourceCulture);
			}
		}

		public static Bitmap Consumed128 {
			get {
				return (Bitmap)ResourceManager.GetObject ("Consumed128", resourceCulture);
			}
		}

		public static Bitmap MoveLocation {
			get {
				return (Bitmap)ResourceManager.GetObject ("MoveLocation", resourceCulture);
			}
		}

		public static Bitmap No_Permission {
			get {
				return (Bitmap)ResourceManager.GetObject ("No_Permission", resourceCulture);
			}
		}

		public static Bitmap NoPhoto {
			get {
				return (Bitmap)ResourceManager.GetObject ("NoPhoto", resourceCulture);
			}
		}

		public static Bitmap Notice {
			get {
				return (Bitmap)ResourceManager.GetObject ("Notice", resourceCulture);
			}
		}

		public static Bitmap OK {
			get {
				return (Bitmap)ResourceManager.GetObject ("OK", resourceCulture);
			}
		}

		public static Bitmap OpenBottomPanel {
			get {
				return (Bitmap)ResourceManager.GetObject ("OpenBottomPanel", resourceCulture);
			}
		}

		public static Bitmap OpenBottomPanelSmall {
			get {
				return (Bitmap)ResourceManager.GetObject ("OpenBottomPanelSmall", resourceCulture);
			}
		}

		public static Bitmap PlaceholderThumbnail {
			get {
				return (Bitmap)ResourceManager.GetObject ("PlaceholderThumbnail", resourceCulture);
			}
		}

		public static string StringSave {
			get {
				return ResourceManager.GetString ("StringSave", resourceCulture);
			}
		}

		public static Bitmap ThumbsLarger16 {
			get {
				return (Bitmap)ResourceManager.GetObject ("ThumbsLarger16", resourceCulture);
			}
		}

		public static Bitmap ThumbsLargerDisabled16 {
			get {
				return (Bitmap)ResourceManager.GetObject ("ThumbsLargerDisabled16", resourceCulture);
			}
		}

		public static Bitmap ThumbsSmaller16 {
			get {
				return (Bitmap)ResourceManager.GetObject ("ThumbsSmaller16", resourceCulture);
			}
		}

		public static Bitmap ThumbsSmallerDisabled16b {
			get {
				return (Bitmap)ResourceManager.GetObject ("ThumbsSmallerDisabled16b", resourceCulture);
			}
		}

		public static string Type {
			get {
				return ResourceManager.GetString ("Type", resourceCulture);
			}
		}

		public static Bitmap Warning {
			get {
				return (Bitmap)ResourceManager.GetObject ("Warning", resourceCulture);
			}
		}
	}
}
