/*
 * Wraps one WMI class instance in a designer-friendly component that offers typed read-only
 * property getters, commit and delete calls, and calls to methods that get or set a security
 * descriptor. Every constructor ends by binding a ManagementObject into PrivateLateBoundObject,
 * and every getter, commit, delete and method call then goes through that object. The static
 * statMgmtScope is shared by all instances: several constructors overwrite it, and later
 * constructors, GetInstances and CreateInstance fall back to it when given no scope. The nested
 * collection and enumerator wrap each ManagementObject of a query result in a new instance as it
 * is read, while the converter and system-properties classes serve the property browser.
 */
namespace ROOT.CIMV2.Win32
{
	using System;
	using System.ComponentModel;
	using System.Management;
	using System.Collections;
	using System.Reflection;

	// Functions ShouldSerialize<PropertyName> are functions used
	// by VS property browser to check if a particular property has to be serialized. These
	// functions are added for all value type properties that can be null in WMI.
	// Begin ROOT.CIMV2.Win32.LogicalFileSecuritySetting Class
	public class LogicalFileSecuritySetting : System.ComponentModel.Component
	{
		
		// Private property to hold the WMI namespace in which the class resides.
		private static string CreatedWmiNamespace = StringDecoder.Decode("C2e7/xz6pRV7/6+1L1pVH1H6oOqJ3QCU*CNy");
		
		// Private property to hold the name of WMI class which created this class.
		private static string CreatedClassName = StringDecoder.Decode("C2e7/xz6pRV7/6Decxq3/78a4M25");
		
		// Private member variable to hold the ManagementScope which is used by the various
		// methods.
		private static System.Management.ManagementScope statMgmtScope = null;
		
		/// <summary>
		/// Created lazily by SystemProperties and bound to whatever PrivateLateBoundObject holds at
		/// that first access; it is not rebuilt afterwards.
		/// </summary>
		private ManagementSystemProperties PrivateSystemProperties;
		
		// Underlying lateBound WMI object.
		private System.Management.ManagementObject PrivateLateBoundObject;
		
		// Member variable to hold the autocommit value.
		private bool AutoCommitProp;
		
		// Private variable to hold the embedded property representing the instance.
		private System.Management.ManagementBaseObject embeddedObj;
		
		// The current WMI object used
		private System.Management.ManagementBaseObject curObj;
		
		// Flag to indicate if the instance is an embedded object.
		private bool isEmbedded;
		
		#region Constructors

		// Constructor to initialize the class given an existing management object.
		public LogicalFileSecuritySetting()
		{
			// The path given here is used exactly as decoded, with no key appended, unlike the
			// keyed constructors that go through ConstructPath.
			PrivateLateBoundObject = new System.Management.ManagementObject(StringDecoder.Decode("C2e7/xz6pRV7/6Decxq3/78a4/mu/YS6")) {};
			// The shared scope is applied only if some earlier call has stored one; otherwise the
			// object keeps the scope ManagementObject chose for itself.
			if (statMgmtScope != null)
				PrivateLateBoundObject.Scope = statMgmtScope;
			// Same default state that Initialize sets; constructors that don't call
			// InitializeObject set these two flags by hand.
			AutoCommitProp = true;
			isEmbedded = false;
		}
		
		// Constructor to initialize the class using the key (wmi path) of the object
		public LogicalFileSecuritySetting(string keyPath)
		{
			// statMgmtScope is passed as it stands, so whatever scope another instance or
			// StaticScope last stored decides where the keyed object is looked up.
			PrivateLateBoundObject = new System.Management.ManagementObject(statMgmtScope, 
					new System.Management.ManagementPath(ConstructPath(keyPath)), null);
			AutoCommitProp = true;
			isEmbedded = false;
		}
		
		// Constructor to initialize the class using the key (wmi path) of the object
		public LogicalFileSecuritySetting(System.Management.ManagementScope mgmtScope, string keyPath)
		{
			// A null scope makes this constructor replace the shared static scope with a fresh
			// default ManagementScope, which every later default-scope constructor and static
			// query then uses.
			if ((mgmtScope == null)) {
					statMgmtScope = new System.Management.ManagementScope();
					PrivateLateBoundObject = new System.Management.ManagementObject(new System.Management.ManagementPath(ConstructPath(keyPath)));
			}
			else {
					statMgmtScope = mgmtScope;
					PrivateLateBoundObject = new System.Management.ManagementObject(mgmtScope, 
							new System.Management.ManagementPath(ConstructPath(keyPath)), null);
			}
			// Assigned in both branches, so the object always ends up on the scope just stored in
			// statMgmtScope.
			PrivateLateBoundObject.Scope = statMgmtScope;
			AutoCommitProp = true;
			isEmbedded = false;
		}
		
		// Constructor to initialize the class using the path and the get options
		public LogicalFileSecuritySetting(System.Management.ManagementPath path, System.Management.ObjectGetOptions getOptions)
		{
			// The class check uses the shared static scope; both branches bind the same path, and
			// the else branch reaches the same flags through InitializeObject, which also sets the
			// scope only when one exists.
			if (CheckIfProperClass(statMgmtScope, path, null)) {
					PrivateLateBoundObject = new System.Management.ManagementObject(path, getOptions);
					if (statMgmtScope != null)
						PrivateLateBoundObject.Scope = statMgmtScope;
					AutoCommitProp = true;
					isEmbedded = false;
			}
			else {
					InitializeObject(statMgmtScope, path, getOptions);
			}
		}
		
		// Constructor to initialize the class using the path and the get options
		public LogicalFileSecuritySetting(System.Management.ManagementScope mgmtScope, System.Management.ManagementPath path)
		{
			if ((mgmtScope == null)) {
					statMgmtScope = new System.Management.ManagementScope();
			}
			else {
					statMgmtScope = mgmtScope;
			}
			// statMgmtScope has already been replaced above, but the check and the new object use
			// the caller's mgmtScope, which may be null; the Scope assignment below then aligns
			// the object with the stored static scope.
			if (CheckIfProperClass(mgmtScope, path, null)) {
					PrivateLateBoundObject = new System.Management.ManagementObject(mgmtScope, path, null);
					PrivateLateBoundObject.Scope = statMgmtScope;
					AutoCommitProp = true;
					isEmbedded = false;
			}
			else {
					InitializeObject(mgmtScope, path, null);
			}
		}
		
		// Constructor to initialize the class using the path
		public LogicalFileSecuritySetting(System.Management.ManagementPath path)
		{
			if (CheckIfProperClass(statMgmtScope, path, null)) {
					PrivateLateBoundObject = new System.Management.ManagementObject(path);
					if (statMgmtScope != null)
						PrivateLateBoundObject.Scope = statMgmtScope;
					AutoCommitProp = true;
					isEmbedded = false;
			}
			else {
					InitializeObject(statMgmtScope, path, null);
			}
		}
		
		// Constructor to initialize the class using the path and the get options
		public LogicalFileSecuritySetting(System.Management.ManagementScope mgmtScope, System.Management.ManagementPath path, System.Management.ObjectGetOptions getOptions)
		{
			if ((mgmtScope == null)) {
					statMgmtScope = new System.Management.ManagementScope();
			}
			else {
					statMgmtScope = mgmtScope;
			}
			// Like the constructor above, but getOptions also reaches both the class check and the
			// bound object.
			if (CheckIfProperClass(mgmtScope, path, getOptions)) {
					PrivateLateBoundObject = new System.Management.ManagementObject(mgmtScope, path, getOptions);
					PrivateLateBoundObject.Scope = statMgmtScope;
					AutoCommitProp = true;
					isEmbedded = false;
			}
			else {
					InitializeObject(mgmtScope, path, getOptions);
			}
		}
		
		// Constructor to initialize the class using the management Object
		public LogicalFileSecuritySetting(System.Management.ManagementObject theObject)
		{
			// When the class matches, directly or through the array checked in CheckIfProperClass,
			// the caller's object is held by reference, so changes made through either side are
			// seen by both; otherwise a new object is built from its scope and path.
			if (CheckIfProperClass(theObject)) {
					PrivateLateBoundObject = theObject;
					AutoCommitProp = true;
					isEmbedded = false;
			}
			else {
					InitializeObject(((System.Management.ManagementScope)(theObject.Scope)), ((System.Management.ManagementPath)(theObject.Path)), null);
			}
		}
		
		// Constructor to initialize the class using the BaseObject
		public LogicalFileSecuritySetting(System.Management.ManagementBaseObject theObject)
		{
			// The argument must really be a ManagementObject: the cast throws InvalidCastException
			// for any other ManagementBaseObject before the class check runs.
			if (CheckIfProperClass(((System.Management.ManagementObject)(theObject)))) {
					PrivateLateBoundObject = ((System.Management.ManagementObject)(theObject));
					AutoCommitProp = true;
					isEmbedded = false;
			}
			else {
					InitializeObject(((System.Management.ManagementScope)(((System.Management.ManagementObject)(theObject)).Scope)), ((System.Management.ManagementPath)(((System.Management.ManagementObject)(theObject)).Path)), null);
			}
		}

		#endregion
		
		#region Properties

		// The following properties are hidden
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OriginatingNamespace {
			// A fixed literal, independent of the scope or path the object is actually bound to.
			get {
				return "root\\CIMV2\\Win32";
			}
		}
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ManagementClassName {
			// Until a constructor has assigned PrivateLateBoundObject this yields
			// CreatedClassName, which is why the CheckIfProperClass calls made inside constructors
			// compare against that stored name rather than an object's class.
			get {
				string strRet = CreatedClassName;
				if ((PrivateLateBoundObject != null)) {
					strRet = PrivateLateBoundObject.ClassPath.ClassName;
				}
				return strRet;
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ManagementSystemProperties SystemProperties {
			get {
				// The wrapper is made on first access and reused, so its getters read live values
				// from the bound object each time.
				if ((PrivateSystemProperties == null)) {
					PrivateSystemProperties = new ManagementSystemProperties(PrivateLateBoundObject);
				}
				return PrivateSystemProperties;
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Management.ManagementBaseObject LateBoundObject {
			get {
				return PrivateLateBoundObject;
			}
		}
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Management.ManagementScope Scope {
			get {
				// Embedded instances expose no scope; in the shown code isEmbedded is only ever
				// set to false, so the bound object's scope is returned.
				if ((isEmbedded == false)) {
					return PrivateLateBoundObject.Scope;
				}
				else {
					return null;
				}
			}
			set {
				if ((isEmbedded == false)) {
					PrivateLateBoundObject.Scope = value;
				}
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutoCommit {
			get {
				return AutoCommitProp;
			}
			set {
				AutoCommitProp = value;
			}
		}
		
		[Browsable(true)]
		public System.Management.ManagementPath Path {
			get {
				if ((isEmbedded == false)) {
					return PrivateLateBoundObject.Path;
				}
				else {
					return null;
				}
			}
			set {
				if ((isEmbedded == false)) {
					// The new path must resolve to the class this instance already has, checked
					// with the object's current scope and options; otherwise ArgumentException is
					// thrown and the object's path stays unchanged.
					if ((CheckIfProperClass(PrivateLateBoundObject.Scope, value, PrivateLateBoundObject.Options) != true)) {
						throw new System.ArgumentException(StringDecoder.Decode("..662M5d472H6j8w2P072h50qqqrAM4AZuTw1ur2oO+yPr6SMu4X//LgTb1n01cH3nzKvU0rC+HhzHFsh8olpNU+HdxF3FDXOBUWowWfm3L9v7QbmUBnPphDjWQZoeI0oRHXcJE0u0QYZ5dG02Zpb9b7Hu2sxLamhaTpXeoxl3P3+f1rIL6+H4mUiU8IU8D9VPn/OLCiNAs8sIPzB3/C/2uhh2/tKknxzf5g+WT1SndH8I+loqGQ7rau29qJhB6yP6L1j+JX3LI0RowY1C7T3n7XLTrF5Jwbf7I1iDc2IQ0jyR/vPFqSW/sZ+Zt76vnVt/rBzMH823JdFlCyMn+ucpGyPql22NTilJBUKqiF3DaMXVq"));
					}
					// Retargets the same ManagementObject rather than creating a new one, so
					// SystemProperties keeps pointing at it.
					PrivateLateBoundObject.Path = value;
				}
			}
		}
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public static System.Management.ManagementScope StaticScope {
			get {
				// Instances built earlier are unaffected by a new value here, but every later
				// constructor, GetInstances overload and CreateInstance that receives no scope
				// picks it up.
				return statMgmtScope;
			}
			set {
				statMgmtScope = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Description(
			"A short textual description (one-line string) of the CIM_Setting object.")]
		public string Caption {
			get {
				// The WMI value is cast straight to string, so a missing value comes back as null.
				return ((string)(PrivateLateBoundObject[StringDecoder.Decode("wqWcmvd+pz9+skPQUGOzzQ==")]));
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool IsControlFlagsNull {
			get {
				// Lets callers tell a real 0 apart from an absent value, because ControlFlags
				// returns 0 in both cases.
				if ((PrivateLateBoundObject[StringDecoder.Decode("h9MIbimRItRQsaqHRw200Q==")] == null)) {
					return true;
				}
				else {
					return false;
				}
			}
		}
		
		[Browsable(true)]
		[TypeConverter(typeof(WMIValueTypeConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description(
			"Inheritance-related flags.  See SECURITY_DESCRIPTOR_CONTROL")]
		public uint ControlFlags {
			get {
				// An absent value maps to 0; a present one is unboxed directly, so it must be
				// stored as a uint or the cast throws InvalidCastException.
				if ((PrivateLateBoundObject[StringDecoder.Decode("h9MIbimRItRQsaqHRw200Q==")] == null)) {
					return System.Convert.ToUInt32(0);
				}
				return ((uint)(PrivateLateBoundObject[StringDecoder.Decode("h9MIbimRItRQsaqHRw200Q==")]));
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Description(
			"A textual description of the CIM_Setting object.")]
		public string Description {
			get {
				return ((string)(PrivateLateBoundObject[StringDecoder.Decode("f/mM4HPA6e6+/njPTCaEJA==")]));
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsOwnerPermissionsNull {
			get {
				// Distinguishes an absent value from a real false, since OwnerPermissions returns
				// false for both.
				if ((PrivateLateBoundObject[StringDecoder.Decode("eT44+pRRzoUquBN0AszVQ1B4QlGhbcpY")] == null)) {
					return true;
				}
				else {
					return false;
				}
			}
		}
		
		[TypeConverter(typeof(WMIValueTypeConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Description(
			"Indicates whether the caller has Owner permissions to the object.  ")]
		public bool OwnerPermissions {
			get {
				// Convert.ToBoolean(0) is false, so a missing value reads as false.
				if ((PrivateLateBoundObject[StringDecoder.Decode("eT44+pRRzoUquBN0AszVQ1B4QlGhbcpY")] == null)) {
					return System.Convert.ToBoolean(0);
				}
				return ((bool)(PrivateLateBoundObject[StringDecoder.Decode("eT44+pRRzoUquBN0AszVQ1B4QlGhbcpY")]));
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Description(
			"The full pathname of the file or directory")]
		public string Path0 {
			get {
				// This is a property value of the WMI instance itself, separate from Path, which
				// is the object path used to locate the instance.
				return ((string)(PrivateLateBoundObject[StringDecoder.Decode("F46tMzObS13fd9XrLMeZ6g==")]));
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Description(
			"The identifier by which the CIM_Setting object is known.")]
		public string SettingID {
			get {
				return ((string)(PrivateLateBoundObject[StringDecoder.Decode("NbSUX1zqTNj7BhqzNmmfIw==")]));
			}
		}
		#endregion
		
		#region "Class Private Methods"
		
		// Function to check if the object passed can be handled by this class.
		private bool CheckIfProperClass(System.Management.ManagementScope mgmtScope, System.Management.ManagementPath path, System.Management.ObjectGetOptions OptionsParam)
		{
			// Step one is a case-insensitive invariant comparison of the class name in the path;
			// for example a path naming the class in different letter case is accepted here
			// without touching WMI.
			if ((string.Compare(path.ClassName, this.ManagementClassName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)) {
					return true;
			}
			else {
					// When the path carries another or no class name, a temporary object is bound
					// to that path and its class path decides; the caller's options are only used
					// together with a non-null scope.
					System.Management.ManagementObject tempObj;
					if ((mgmtScope == null)) {
							tempObj = new System.Management.ManagementObject(path);
					}
					else {
							tempObj = new System.Management.ManagementObject(mgmtScope, path, OptionsParam);
					}
					if ((((tempObj == null) 
								|| (tempObj.ClassPath == null)) 
								|| (string.Compare(tempObj.ClassPath.ClassName, this.ManagementClassName, true, System.Globalization.CultureInfo.InvariantCulture) != 0))) {
							return false;
					}
			}
			return true;
		}
		
		// Function to check if the object passed can be handled by this class.
		private bool CheckIfProperClass(System.Management.ManagementBaseObject theObj)
		{
			// A null object is rejected outright; otherwise an exact class-name match (ignoring
			// case) is accepted first.
			if ((theObj != null)) {
					if ((string.Compare(theObj.ClassPath.ClassName, this.ManagementClassName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)) {
							return true;
					}
					else {
							// Reads a string array from the object by the decoded property name;
							// if it holds null the loop is skipped and the object is rejected.
							System.Array parentClasses = ((System.Array)(theObj[StringDecoder.Decode("1Fa6tReX2LeYhdvUmdIajg==")]));
							if ((parentClasses != null)) {
									int count = 0;
									// Any entry equal to the class name, ignoring case, accepts
									// the object; for example with entries {"A", "B"} and a class
									// name of "b" the loop returns true at count 1.
									for (count = 0; (count < parentClasses.Length); count = (count + 1)) {
											if ((string.Compare(((string)(parentClasses.GetValue(count))), this.ManagementClassName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)) {
													return true;
											}
									}
							}
					}
			}
			return false;
		}
		
		// Function used by the property browser to check if ControlFlags has to be serialized.
		private bool ShouldSerializeControlFlags()
		{
			// Found by the property browser through its name; the value is serialized only when
			// WMI actually holds one, so an absent value is not written out as 0.
			if ((this.IsControlFlagsNull == false)) {
					return true;
			}
			return false;
		}
		
		// Function used by the property browser to check if OwnerPermissions has to be serialized.
		private bool ShouldSerializeOwnerPermissions()
		{
			// Same rule as above: a stored false is serialized, an absent value is not.
			if ((this.IsOwnerPermissionsNull == false)) {
					return true;
			}
			return false;
		}
		
		// Helper function to initialize the object
		private void InitializeObject(System.Management.ManagementScope mgmtScope, System.Management.ManagementPath path, System.Management.ObjectGetOptions getOptions)
		{
			// The object is first built without a scope; the scope is set on it, and written into
			// the shared static, only when non-null, after which the default flags are restored.
			PrivateLateBoundObject = new System.Management.ManagementObject(path, getOptions);
			if ((mgmtScope != null)) {
					PrivateLateBoundObject.Scope = mgmtScope;
					statMgmtScope = mgmtScope;
			}
			Initialize();
		}
		
		// Function to commit the instance to wmi namespace
		[Browsable(true)]
		public void CommitObject()
		{
			// Changes are written back only through an explicit Put here; for embedded instances
			// the call does nothing.
			if ((isEmbedded == false)) {
					PrivateLateBoundObject.Put();
			}
		}
		
		// Function to commit the instance to wmi namespace
		[Browsable(true)]
		public void CommitObject(System.Management.PutOptions putOptions)
		{
			if ((isEmbedded == false)) {
					// Same as CommitObject, with the caller's PutOptions passed to Put.
					PrivateLateBoundObject.Put(putOptions);
			}
		}
		
		// Sets the default state of the instance.
		private void Initialize()
		{
			AutoCommitProp = true;
			isEmbedded = false;
		}
		
		// Builds the WMI object path of the instance with the given key value.
		private static string ConstructPath(string keyPath)
		{
			// Joins the stored namespace and class name with a colon and appends the key, so
			// keyPath abc gives namespace:class.Path="abc"; keyPath is inserted verbatim between
			// the quotes.
			string strPath = (CreatedWmiNamespace + ":" + CreatedClassName);
			strPath = string.Concat(strPath, string.Concat(".Path=", string.Concat("\"", string.Concat(keyPath, "\""))));
			return strPath;
		}
		
		// Function to delete the instance from the wmi namespace
		[Browsable(true)]
		public void Delete()
		{
			// Deletes the bound WMI instance right away; unlike the commits and
			// SetSecurityDescriptor, no isEmbedded check precedes it.
			PrivateLateBoundObject.Delete();
		}
		
		// Function used to get the security descriptor
		public uint GetSecurityDescriptor(out SecurityDescriptor Descriptor)
		{
			System.Management.ManagementBaseObject inParams = null;
			// The in-parameter object is fetched from the bound object's method definition and
			// passed on unchanged, since this method takes no inputs from the caller.
			inParams = PrivateLateBoundObject.GetMethodParameters(StringDecoder.Decode("k4ONeGjZMQB0Y5sswtwUDcwzASqSoRvnniDCxCIXFW0="));
			
			// The out parameter must be assigned on every path, so it starts as null and stays
			// null when WMI returns no descriptor.
			Descriptor = null;
			
			// Execute the method and obtain the return values.
			System.Management.ManagementBaseObject outParams = PrivateLateBoundObject.InvokeMethod(StringDecoder.Decode("k4ONeGjZMQB0Y5sswtwUDcwzASqSoRvnniDCxCIXFW0="), inParams, null);
			
			// Wrap the returned descriptor object, if any.
			object obj;
			// The output value is wrapped in a SecurityDescriptor only when present; a null leaves
			// Descriptor as null while the return code is still reported.
			obj = ((object)(outParams.Properties[StringDecoder.Decode("08GHzPGSKJDye17k4l1dPA==")].Value));
			if (((obj == null) 
							== false)) {
					System.Management.ManagementBaseObject mboObject = ((System.Management.ManagementBaseObject)(obj));
					Descriptor = new SecurityDescriptor(mboObject);
			}
			
			// Convert.ChangeType turns whatever numeric type WMI returned into uint; a negative or
			// too large value throws OverflowException.
			return ((uint)(System.Convert.ChangeType(outParams.Properties[StringDecoder.Decode("pnlRLQzh8hrBouIoYBzK6A==")].Value, typeof(uint), null)));
		}
		
		// Function used to set the security descriptor
		public uint SetSecurityDescriptor(SecurityDescriptor Descriptor)
		{
			// Check to see if this property is embedded. Embedded properties cannot be modified
			if ((this.isEmbedded == false)) {
					System.Management.ManagementBaseObject inParams = null;
					// Input parameters come from the method definition of the bound object, so the
					// method name must exist on its class or the call fails.
					inParams = PrivateLateBoundObject.GetMethodParameters(StringDecoder.Decode("sY/aSwUgaf4jxlA5TOogl26DGzAg3Y+Sqo2PpEBv3Bc="));
					
					// A null Descriptor is passed to WMI as a null argument rather than being
					// rejected here.
					if (((Descriptor == null) 
								== false)) {
							inParams[StringDecoder.Decode("nf9f964osw9iA8EKdeqQIg==")] = ((System.Management.ManagementBaseObject)(Descriptor.LateBoundObject));
					}
					else {
							inParams[StringDecoder.Decode("nf9f964osw9iA8EKdeqQIg==")] = null;
					}
					
					// Execute the method and obtain the return values.
					System.Management.ManagementBaseObject outParams = PrivateLateBoundObject.InvokeMethod(StringDecoder.Decode("sY/aSwUgaf4jxlA5TOogl26DGzAg3Y+Sqo2PpEBv3Bc="), inParams, null);
					
					return ((uint)(System.Convert.ChangeType(outParams.Properties[StringDecoder.Decode("pnlRLQzh8hrBouIoYBzK6A==")].Value, typeof(uint), null)));
			}
			else {
					// An embedded instance returns 0 without calling WMI, so a 0 result does not
					// by itself prove the method ran.
					return System.Convert.ToUInt32(0);
			}
		}

		#endregion
		
		#region "Static Methods"
		
		// Function to get all instances of this class.
		public static LogicalFileSecuritySettingCollection GetInstances()
		{
			// The cast to EnumerationOptions selects the enumeration overload instead of the
			// string overload, which a bare null would make ambiguous.
			return LogicalFileSecuritySetting.GetInstances(null, ((System.Management.EnumerationOptions)(null)));
		}
		
		// Function to get instances of this class based on condition passed.
		public static LogicalFileSecuritySettingCollection GetInstances(string condition)
		{
			return LogicalFileSecuritySetting.GetInstances(null, condition, null);
		}
		
		// Function to get instances of this class based on select fields passed.
		public static LogicalFileSecuritySettingCollection GetInstances(string[] selectedProperties)
		{
			return LogicalFileSecuritySetting.GetInstances(null, null, selectedProperties);
		}
		
		// Function to get instances of this class based on condition and select fields passed.
		public static LogicalFileSecuritySettingCollection GetInstances(string condition, string[] selectedProperties)
		{
			return LogicalFileSecuritySetting.GetInstances(null, condition, selectedProperties);
		}
		
		// Function to get all instances of this class.
		public static LogicalFileSecuritySettingCollection GetInstances(System.Management.ManagementScope mgmtScope, System.Management.EnumerationOptions enumOptions)
		{
			// Scope choice runs explicit argument, then the shared static, then a new scope set to
			// the decoded namespace; the scope chosen here is never stored back into
			// statMgmtScope.
			if ((mgmtScope == null)) {
					if ((statMgmtScope == null)) {
							mgmtScope = new System.Management.ManagementScope();
							mgmtScope.Path.NamespacePath = StringDecoder.Decode("C2e7/xz6pRV7/6Decxq3/78a4M251JXRJQ3NN8CP");
					}
					else {
							mgmtScope = statMgmtScope;
					}
			}
			System.Management.ManagementPath pathObj = new System.Management.ManagementPath();
			pathObj.ClassName = StringDecoder.Decode("C2e7/xz6pRV7/6Decxq3/78a4/mu/YS6");
			pathObj.NamespacePath = StringDecoder.Decode("C2e7/xz6pRV7/6Decxq3/78a4M251JXRJQ3NN8CP");
			System.Management.ManagementClass clsObject = new System.Management.ManagementClass(mgmtScope, pathObj, null);
			// Default options set EnsureLocatable so each returned object carries a path, which
			// later Path, Put and Delete calls on the wrappers rely on.
			if ((enumOptions == null)) {
					enumOptions = new System.Management.EnumerationOptions();
					enumOptions.EnsureLocatable = true;
			}
			// The collection is wrapped as returned; wrapper instances are only built as items are
			// enumerated or copied.
			return new LogicalFileSecuritySettingCollection(clsObject.GetInstances(enumOptions));
		}
		
		// Function to get instances of this class based on condition and
		// within the given scope passed.
		public static LogicalFileSecuritySettingCollection GetInstances(System.Management.ManagementScope mgmtScope, string condition)
		{
			return LogicalFileSecuritySetting.GetInstances(mgmtScope, condition, null);
		}
		
		// Function to get instances of this class based on select fields and within the
		// given scope passed.
		public static LogicalFileSecuritySettingCollection GetInstances(System.Management.ManagementScope mgmtScope, string[] selectedProperties)
		{
			return LogicalFileSecuritySetting.GetInstances(mgmtScope, null, selectedProperties);
		}
		
		// Function to get instances of this class based on condition and select fields and
		// within the given scope passed.
		public static LogicalFileSecuritySettingCollection GetInstances(System.Management.ManagementScope mgmtScope, string condition, string[] selectedProperties)
		{
			// Same scope fallback as the enumeration overload, and again the resolved scope is not
			// written back.
			if ((mgmtScope == null)) {
					if ((statMgmtScope == null)) {
							mgmtScope = new System.Management.ManagementScope();
							mgmtScope.Path.NamespacePath = StringDecoder.Decode("C2e7/xz6pRV7/6Decxq3/78a4M251JXRJQ3NN8CP");
					}
					else {
							mgmtScope = statMgmtScope;
					}
			}
			System.Management.ManagementPath pathObj = new System.Management.ManagementPath();
			pathObj.ClassName = StringDecoder.Decode("C2e7/xz6pRV7/6Decxq3/78a4/mu/YS6");
			pathObj.NamespacePath = StringDecoder.Decode("C2e7/xz6pRV7/6Decxq3/78a4M251JXRJQ3NN8CP");
			// The query selects from the class named in pathObj, with condition used as the WHERE
			// condition and selectedProperties as the column list.
			System.Management.ManagementObjectSearcher objectSearcher = new System.Management.ManagementObjectSearcher(mgmtScope, new System.Management.SelectQuery(pathObj.ClassName, condition, selectedProperties));
			// Fresh options are always built here, so this overload cannot take caller-supplied
			// enumeration options.
			System.Management.EnumerationOptions enumOptions = new System.Management.EnumerationOptions();
			enumOptions.EnsureLocatable = true;
			objectSearcher.Options = enumOptions;
			return new LogicalFileSecuritySettingCollection(objectSearcher.Get());
		}
		
		// Function to create an instance of this class
		[Browsable(true)]
		public static LogicalFileSecuritySetting CreateInstance()
		{
			System.Management.ManagementScope mgmtScope = null;
			// Falls back to a new scope on another decoded namespace path only when no static
			// scope has been stored.
			if ((statMgmtScope == null)) {
					mgmtScope = new System.Management.ManagementScope();
					mgmtScope.Path.NamespacePath = StringDecoder.Decode("yccwIODofBqzKJrjQAgwDA==");
			}
			else {
					mgmtScope = statMgmtScope;
			}
			System.Management.ManagementPath mgmtPath = new System.Management.ManagementPath(StringDecoder.Decode("C2e7/xz6pRV7/6Decxq3/78a4/mu/YS6"));
			System.Management.ManagementClass tmpMgmtClass = new System.Management.ManagementClass(mgmtScope, mgmtPath, null);
			// CreateInstance on the class yields a new instance that exists only locally until
			// CommitObject calls Put on it.
			return new LogicalFileSecuritySetting(tmpMgmtClass.CreateInstance());
		}

		#endregion
		
		#region "Helper Classes"

        /// <summary>
        /// Represents a strongly typed collection of LogicalFileSecuritySetting objects.
        /// </summary>
        public class LogicalFileSecuritySettingCollection : object, System.Collections.ICollection
        {
			
			// Private variable to hold the collection.
			private System.Management.ManagementObjectCollection privColObj;
			
			// Function to return the constructor of this class.
			public LogicalFileSecuritySettingCollection(System.Management.ManagementObjectCollection objCollection)
			{
				// Holds the query result as given; nothing is enumerated or wrapped at
				// construction.
				privColObj = objCollection;
			}
			
			// Function to return the number of objects in the collection
			public virtual int Count {
				get {
					return this.privColObj.Count;
				}
			}
			
			public virtual bool IsSynchronized {
				get {
					return this.privColObj.IsSynchronized;
				}
			}
			
			public virtual object SyncRoot {
				get {
					// Returns this wrapper, not the SyncRoot of the wrapped collection, so code
					// locking on it does not coordinate with users of the inner collection.
					return this;
				}
			}

			public virtual void CopyTo(System.Array array, int index)
			{
				// Copies the raw ManagementObjects first and then replaces each slot with a
				// wrapper; for index 2 and 3 items, slots 2, 3 and 4 are rewritten, so the array
				// must accept both element types, for example object[].
				this.privColObj.CopyTo(array, index);
				int nCtr;
				for (nCtr = index; (nCtr < index + this.privColObj.Count); nCtr = (nCtr + 1)) {
					array.SetValue(new LogicalFileSecuritySetting(((System.Management.ManagementObject)(array.GetValue(nCtr)))), nCtr);
				}
			}

			// IEnumerable method to return object based enumerator.
			public virtual System.Collections.IEnumerator GetEnumerator()
			{
				// Each call wraps a new enumerator of the inner collection, so wrapping happens
				// lazily as items are read.
				return new LogicalFileSecuritySettingEnumerator(this.privColObj.GetEnumerator());
			}

			#region IEnumerator Implementation

			// A Strongly typed enumerator which supports System.Collection.IEnumerator
			public class LogicalFileSecuritySettingEnumerator : object, System.Collections.IEnumerator
			{
				
				// Private variable to hold the collection.
				private System.Management.ManagementObjectCollection.ManagementObjectEnumerator privObjEnum;
				
				// Function to return the constructor of this class.
				public LogicalFileSecuritySettingEnumerator(System.Management.ManagementObjectCollection.ManagementObjectEnumerator objEnum)
				{
					privObjEnum = objEnum;
				}
				
				// Function to get the next object in the collection
				public virtual bool MoveNext()
				{
					// Advancing and resetting are passed straight to the inner enumerator, so its
					// position and any limits on restarting it apply unchanged.
					return privObjEnum.MoveNext();
				}
				
				// Resets the enumerator
				public virtual void Reset()
				{
					privObjEnum.Reset();
				}
				
				// Function to get the current object in the collection.
				public virtual object Current {
					get {
						// Every read of Current builds a new wrapper, so two reads at the same
						// position give distinct instances sharing one ManagementObject.
						return new LogicalFileSecuritySetting(((System.Management.ManagementObject)(privObjEnum.Current)));
					}
				}
			}

			#endregion
        }

        /// <summary>
        /// Type converter that delegates to the converter of the property's base type.
        /// </summary>
        public class WMIValueTypeConverter : System.ComponentModel.TypeConverter
        {
			/// <summary>
			/// Converter of the base type, obtained once in the constructor; every override below
			/// forwards to it.
			/// </summary>
			private System.ComponentModel.TypeConverter privConverter;
			private System.Type privBaseType;
			
			// Constructor
			public WMIValueTypeConverter(System.Type inBaseType)
			{
				this.privBaseType = inBaseType;
				// TypeDescriptor.GetConverter supplies the standard converter for inBaseType, such
				// as the one for uint or an enum.
				this.privConverter = TypeDescriptor.GetConverter(inBaseType);
				return;
			}
			
			public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type srcType)
			{
				return this.privConverter.CanConvertFrom(context, srcType);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				return this.privConverter.CanConvertTo(context, destinationType);
			}

			public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				return this.privConverter.ConvertFrom(context, culture, value);
			}
			
			public override object CreateInstance(System.ComponentModel.ITypeDescriptorContext context, System.Collections.IDictionary dictionary)
			{
				return this.privConverter.CreateInstance(context, dictionary);
			}
			
			public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context)
			{
				return this.privConverter.GetCreateInstanceSupported(context);
			}

			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributeVar)
			{
				return this.privConverter.GetProperties(context, value, attributeVar);
			}
			
			public override bool GetPropertiesSupported(System.ComponentModel.ITypeDescriptorContext context)
			{
				return this.privConverter.GetPropertiesSupported(context);
			}
			
			public override StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
			{
				return this.privConverter.GetStandardValues(context);
			}

			public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
			{
				return this.privConverter.GetStandardValuesExclusive(context);
			}

			public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
			{
				return this.privConverter.GetStandardValuesSupported(context);
			}

			public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
			{
				// For enum base types a value already of the destination type is returned as is,
				// skipping conversion.
				if ((this.privBaseType.BaseType == typeof(System.Enum))) {
					if ((value.GetType() == destinationType)) {
						return value;
					}
					if ((((value == null) 
								&& (context != null)) 
								&& (context.PropertyDescriptor.ShouldSerializeValue(context.Instance) == false))) {
						return "NULL_ENUM_VALUE";
					}
					return this.privConverter.ConvertTo(context, culture, value, destinationType);
				}
				// Non-enum types always go straight to the base converter.
				return this.privConverter.ConvertTo(context, culture, value, destinationType);
			}
        }

		// Embedded class to represent WMI system Properties.
		[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public class ManagementSystemProperties
		{
			
			/// <summary>
			/// Every system property getter reads its value from this object on each access, with
			/// no caching.
			/// </summary>
			private System.Management.ManagementBaseObject ManagedObject;
			
			public ManagementSystemProperties(System.Management.ManagementBaseObject ManagedObject)
			{
				this.ManagedObject = ManagedObject;
			}
			
			[Browsable(true)]
			public int GENUS {
				get {
					// Unboxed directly, so the stored value must be a boxed int or the cast throws
					// InvalidCastException.
					return ((int)(ManagedObject[StringDecoder.Decode("q/ieqjKHKleuak4Yd9KqWg==")]));
				}
			}
			
			[Browsable(true)]
			public string CLASS {
				get {
					return ((string)(ManagedObject[StringDecoder.Decode("K7eOk1pxqt2n4QFRi7oqGQ==")]));
				}
			}
			
			[Browsable(true)]
			public string SUPERCLASS {
				get {
					return ((string)(ManagedObject[StringDecoder.Decode("JZ0VDIrb43tshG5DwXKMDA==")]));
				}
			}
			
			[Browsable(true)]
			public string DYNASTY {
				get {
					return ((string)(ManagedObject[StringDecoder.Decode("ftZk3uJ1HxCkaO2QjJ1ASg==")]));
				}
			}
			
			[Browsable(true)]
			public string RELPATH {
				get {
					return ((string)(ManagedObject[StringDecoder.Decode("kqcIPuJWLp/+CMqmcYH2OA==")]));
				}
			}
			
			[Browsable(true)]
			public int PROPERTY_COUNT {
				get {
					// Same direct int unboxing as GENUS applies here.
					return ((int)(ManagedObject[StringDecoder.Decode("vcyUznUHdNLQUdx3RzxS1J6BAPsU6YtCyymD3vYqNHARMK9EzzZ4D1vYfE4pN/ix")]));
				}
			}
			
			[Browsable(true)]
			public string[] DERIVATION {
				get {
					// Cast directly to string[], so a value of any other array type throws
					// InvalidCastException, while an absent value yields null.
					return ((string[])(ManagedObject[StringDecoder.Decode("1Zs3QA9mytDpj6Y3PllwKw==")]));
				}
			}
			
			[Browsable(true)]
			public string SERVER {
				get {
					return ((string)(ManagedObject[StringDecoder.Decode("mQEfdqodr1j3pHqy8L910w==")]));
				}
			}
			
			[Browsable(true)]
			public string NAMESPACE {
				get {
					return ((string)(ManagedObject[StringDecoder.Decode("63Cm8TWZuk++ggRlpv/1pQ==")]));
				}
			}
			
			[Browsable(true)]
			public string PATH {
				get {
					return ((string)(ManagedObject[StringDecoder.Decode("icDNA6YNuiTcU8MiRc0j7w==")]));
				}
			}
		}
		#endregion
	}
	// End ROOT.CIMV2.Win32.LogicalFileSecuritySetting Class definition
}
