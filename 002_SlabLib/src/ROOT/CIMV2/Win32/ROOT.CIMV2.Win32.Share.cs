namespace ROOT.CIMV2.Win32
{
	using System;
	using System.ComponentModel;
	using System.Management;

	// Begin ROOT.CIMV2.Win32.Share Class
	// Only the static Create method of the WMI class Win32_Share, which NetworkSharing calls.
	public class Share : System.ComponentModel.Component
	{
		
		// Private property to hold the WMI namespace in which the class resides.
		private static string CreatedWmiNamespace = "root\\cimv2";
		
		// Private property to hold the name of WMI class which created this class.
		private static string CreatedClassName = "Win32_Share";
		
		// Private member variable to hold the ManagementScope which is used by the various
		// methods.
		private static System.Management.ManagementScope statMgmtScope = null;
		
		#region "Static Methods"
		
		// Function used to create a share; returns the Win32_Share.Create status (0 on success).
		public static uint Create(System.Management.ManagementBaseObject Access, string Description, uint MaximumAllowed, string Name, string Password, string Path, uint Type)
		{
			System.Management.ManagementScope mgmtScope = statMgmtScope;
			if ((mgmtScope == null)) {
					mgmtScope = new System.Management.ManagementScope();
					mgmtScope.Path.NamespacePath = CreatedWmiNamespace;
			}
			System.Management.ManagementPath mgmtPath = new System.Management.ManagementPath(CreatedClassName);
			System.Management.ManagementClass classObj = new System.Management.ManagementClass(mgmtScope, mgmtPath, null);
			System.Management.ManagementBaseObject inParams = classObj.GetMethodParameters("Create");
			inParams["Access"] = Access;
			inParams["Description"] = Description;
			inParams["MaximumAllowed"] = MaximumAllowed;
			inParams["Name"] = Name;
			inParams["Password"] = Password;
			inParams["Path"] = Path;
			inParams["Type"] = Type;
			
			// Execute the method and obtain the return values.
			System.Management.ManagementBaseObject outParams = classObj.InvokeMethod("Create", inParams, null);
			return ((uint)(System.Convert.ChangeType(outParams.Properties["ReturnValue"].Value, typeof(uint), null)));
		}
		
		#endregion
	}
}
