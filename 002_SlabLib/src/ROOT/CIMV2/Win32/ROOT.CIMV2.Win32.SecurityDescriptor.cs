namespace ROOT.CIMV2.Win32
{
	using System.ComponentModel;
	using System.Management;

	// Begin ROOT.CIMV2.Win32.SecurityDescriptor Class
	// Only what LogicalFileSecuritySetting uses of the wrapper of a WMI security descriptor: the
	// embedded object it wraps.
	public class SecurityDescriptor : System.ComponentModel.Component
	{
		
		// Private variable to hold the embedded property representing the instance.
		private System.Management.ManagementBaseObject embeddedObj;
		
		public SecurityDescriptor(System.Management.ManagementBaseObject theObject)
		{
			embeddedObj = theObject;
		}
		
		// Property returning the underlying lateBound object.
		[Browsable(false)]
		public System.Management.ManagementBaseObject LateBoundObject
		{
			get { return embeddedObj; }
		}
	}
}
