using System;

namespace ElveMex
{
	/// <summary>
	/// Defines the hasp error codes
	/// </summary>
	public enum HaspError : int
	{
		/// <summary>No error, success</summary>
		HASPERR_SUCCESS,
		/// <summary>Illegal function call for this key type</summary>
		HASPERR_INVALID_SERVICE	= -999,

		//------ DOS errors -------------
		/// <summary>DOS memory could not be released</summary>
		HASPERR_CANT_FREE_DOSMEM = -121,
		/// <summary>DOS memory could not be allocated</summary>
		HASPERR_CANT_ALLOC_DOSMEM = -120,
		/// <summary>DOS device error during close call</summary>
		HASPERR_DOS_CANT_CLOSE_HDD = -112,
		/// <summary>DOS device error during read operation</summary>
		HASPERR_DOS_CANT_READ_HDD = -111,
		/// <summary>DOS device error during open call</summary>
		HASPERR_DOS_CANT_OPEN_HDD = -110,

		//------ Win errors -------------

		/// <summary>Windows device error during close call</summary>
		HASPERR_CANT_CLOSE_HDD = -102,
		/// <summary>Windows device error during read operation</summary>
		HASPERR_CANT_READ_HDD = -101,
		/// <summary>Windows device error during open call</summary>
		HASPERR_CANT_OPEN_HDD = -100,

		//------ TimeHASP errors -------------
		/// <summary>NO_TIMEHASP error - not really an error</summary>
		HASPERR_NOT_A_TIMEHASP = -29,  /* this is not really a hasp error, so it
										*is better to use a number different form
										*all legal values for this function */
		/// <summary>Parameter structure specified for hardware protection is flawed</summary>
		HASPERR_TH_INVALID_PASSWORDS = -28,
		/// <summary>timeout expired when the calling program tried to
		///* hold the hasp that was currently busy by another program</summary>
		HASPERR_TH_TIMEOUT = -27,
		/// <summary>Illegal file address (hardware protection)</summary>
		HASPERR_TH_INVALID_ADDRESS = -26,

		//------ TimeHASP errors from program module -------------
		/// <summary>Illegal hour value (programming possibility)</summary>
		HASPERR_TH_INVALID_HOUR = -25,
		/// <summary>Illegal minute value (programming possibility)</summary>
		HASPERR_TH_INVALID_MINUTE = -24,
		/// <summary>Illegal second value (programming possibility)</summary>
		HASPERR_TH_INVALID_SECOND = -23,
		/// <summary>Illegal year value (programming possibility)</summary>
		HASPERR_TH_INVALID_YEAR = -22,
		/// <summary>Illegal month value (programming possibility)</summary>
		HASPERR_TH_INVALID_MONTH = -21,
		/// <summary>Illegal day value (programming possibility)</summary>
		HASPERR_TH_INVALID_DAY = -20,

		//---------------------------------
		/// <summary>Illegal parameter value specified in the API call</summary>
		HASPERR_INVALID_PARAMETER = -12,
		/// <summary>Sentinel Fortress emulation in interception mode SP3 (Trap Stealth)</summary>
		HASPERR_TS_SP3_FOUND = -11,
		/// <summary>Sentinel Fortress emulation in interception mode SP2 (Cheat Stealth)</summary>
		HASPERR_TS_FOUND = -10,
		/// <summary>Invalid pointer to the parameter block</summary>
		HASPERR_INVALID_POINTER = -9,
		/// <summary>hardware protection doesn't support requested FP function</summary>
		HASPERR_HARDWARE_NOT_SUPPORTED = -8,
		/// <summary>Data block is too short for encryption or decryption</summary>
		HASPERR_DATA_TOO_SHORT = -7,
		/// <summary>Parallel port is already occupied by another process</summary>
		HASPERR_PORT_BUSY = -6,
		/// <summary>Error Writing from MemoHASP file</summary>
		HASPERR_MH_WRITE_FAIL = -5,
		/// <summary>Attempt to access a MemoHASP with the other protocol</summary>
		HASPERR_NOT_A_MEMOHASP = -4,
		/// <summary>Parameter structure specified for hardware protection is flawed</summary>
		HASPERR_MH_INVALID_PASSWORDS = -3,
		/// <summary>No hardware key found</summary>
		HASPERR_HASP_NOT_FOUND = -3,
		/// <summary>Illegal file address or length (hardware protection)</summary>
		HASPERR_MH_INVALID_ADDRESS = -2,
		/// <summary>timeout expired when the calling program tried to
		///* hold the hasp that was currently busy by another program</summary>
		HASPERR_MH_TIMEOUT = -1,

		/* Attachment errors */
		/// <summary>NHLM could not start the requested protocol</summary>
		HASPERR_NO_PROTOCOLS = 1,
		/// <summary>NHLM did not find the file NHSRVSOC.INI</summary>
		HASPERR_NO_SOCKET_NUMBER,
		/// <summary>Mismatching of control structures</summary>
		HASPERR_COMM_ERROR,
		/// <summary>No communication with HASP</summary>
		HASPERR_NO_NHLM,
		/// <summary>NHLM could not find the address file</summary>
		HASPERR_NO_NHLM_ADDRFILE,
		/// <summary>NHLM found an error when closing the address file</summary>
		HASPERR_CANT_CLOSE_NHLM_ADDRFILE,
		/// <summary>NHLM was not able to send a broadcast</summary>
		HASPERR_CANT_SEND_PACKET,
		/// <summary>Silent NHLM running on another network</summary>
		HASPERR_SILENT_NHLM,
		/// <summary>Tried to use General Logout without a successful login</summary>
		HASPERR_NO_LOGIN = 10,
		/// <summary>Network adapter not working or not installed</summary>
		HASPERR_ADAPTER_ERROR,
		/// <summary>Network adapter not running</summary>
		HASPERR_NO_ACTIVE_NHLM = 15,
		/// <summary>SSBN function failed to generate a server
		///* challenge.</summary>
		HASPERR_SSBN_FAILED = 18,
		/// <summary>The license information file references a
		///* nonexisting encryption scheme or
		///* contained corrupted data.</summary>
		HASPERR_NHCF_SYNTAX_ERROR,
		/// <summary>The license information file does not specify
		///* any valid information for the running server's
		///* platform or has encountered a similar error.</summary>
		HASPERR_NHCF_GENERIC_ERROR,
		/// <summary>Memory allocation failed.</summary>
		HASPERR_NH_ENOMEM,
		/// <summary>NHLM found an error when freeing memory.</summary>
		HASPERR_NH_CANT_FREE_MEM,
		/// <summary>Internal pointer error encountered, not
		///* necessarily by the NetHASP Windows driver.</summary>
		HASPERR_NH_INVALID_ADDRESS,	/* internal pointer error */
		/// <summary>NHLM encryption or decryption failed.</summary>
		HASPERR_NH_ENCDEC_ERR,
		/// <summary>NHLM found an error when loading WINSOCK.DLL.</summary>
		HASPERR_CANT_LOAD_WINSOCK,
		/// <summary>NHLM found an error when unloading WINSOCK.DLL.</summary>
		HASPERR_CANT_UNLOAD_WINSOCK,
		/// <summary>WINSOCK.DLL returned with a non-zero error code
		///* and NHLM doesn't know how to handle it.</summary>
		HASPERR_WINSOCK_ERROR = 28,
		/// <summary>NHLM found an error when closing the socket.</summary>
		HASPERR_CANT_CLOSE_SOCKET = 30,
		/// <summary>NHLM tried to switch to an unsupported network protocol.</summary>
		HASPERR_SETPROTOCOL_FAILED = 33,
		/// <summary>tried an unsupported NetHASP function.</summary>
		HASPERR_NH_NOT_SUPPORTED = 40,
		/*
		* The following error codes are defined to keep compatibility with previous
		* versions of the HASP API (verion 2.05 or lower). See nhasperr.h for actual
		* HASP LM errors.
		*/
		/// <summary>NHLM could not find any HASP in the network</summary>
		HASPERR_NH_HASPNOTFOUND = 129,
		/// <summary>NHLM could not find a program with the requested
		///* Program Number.</summary>
		HASPERR_INVALID_PROGNUM,
		/// <summary>network read error</summary>
		HASPERR_NH_READ_ERROR,
		/// <summary>network write error</summary>
		HASPERR_NH_WRITE_ERROR,
		/// <summary>no more available stations on the HASP</summary>
		HASPERR_NO_MORE_STATIONS,
		/// <summary>no more available activations on the HASP for
		///* the requested program</summary>
		HASPERR_NO_MORE_ACTIVATIONS,
		/// <summary>tried to logout a station that does not belong to the caller</summary>
		HASPERR_LOGOUT_BEFORE_LOGIN,
		/// <summary>HLM busy</summary>
		HASPERR_NHLM_BUSY,
		/// <summary>HLM full</summary>
		HASPERR_NHLM_FULL,
		/// <summary>HLM internal error</summary>
		HASPERR_NH_INTERNAL_ERROR,
		/// <summary>HLM crashed or exited abnormally</summary>
		HASPERR_NHLM_CRASHED,
		/// <summary>NHLM has encountered a TCP/IP error which is evidence for a TCP/IP
		///* nonsupporting initial network</summary>
		HASPERR_NHLM_UNSUPPORTED_NETWORK,
		/// <summary>Unsupported service request by required server</summary>
		HASPERR_NH_INVALID_SERVICE_2,
		/// <summary>License file internal error. Probably corrupted.</summary>
		HASPERR_NHCF_INVALID_NHLM,
		/// <summary>Data sent to the HLMS encrypted, but HLMS could not decrypt it
		///* (probably the sent data was corrupted)</summary>
		HASPERR_SSBN_INVALID_NHLM = 150,
		/// <summary>HLMC encryption error</summary>
		HASPERR_ENC_ERROR_NHLM = 152,
		/// <summary>HLMS error</summary>
		HASPERR_DEC_ERROR_NHLM,
		/// <summary>HLM versions on requesting machine and serving
		///* machine are not compatible</summary>
		HASPERR_OLD_LM_VERSION_NHLM = 155
	}


	/// <summary>
	/// Network Warning Codes
	/// </summary>
	public enum NetWarning: int
	{
		/// <summary>IPX Disfunctional</summary>
		HASPERR_IPX_UNAVAILABLE = 1,
		/// <summary>NETBIOS disfunctional</summary>
		HASPERR_NETBIOS_UNAVAILABLE,
		/// <summary>IPX, NETBIOS disfunctional</summary>
		HASPERR_IPX_NETBIOS_UNAVAILABLE,
		/// <summary>TCPIP disfunctional</summary>
		HASPERR_TCPIP_UNAVAILABLE,
		/// <summary>IPX, TCPIP disfunctional</summary>
		HASPERR_IPX_TCPIP_UNAVAILABLE,
		/// <summary>TCPIP, NETBIOS disfunctional</summary>
		HASPERR_TCPIP_NETBIOS_UNAVAILABLE,
		/// <summary>IPX, TCPIP, NETBIOS disfunctional</summary>
		HASPERR_PROTOCOLS_UNAVAILABLE,
		/// <summary>NetHASP server crashed</summary>
		HASPERR_SUSPICIOUS_LOGOUT = 18,
		/// <summary>Returned by SSBN function</summary>
		HASPERR_NHCF_BAD_TOKEN,
		/// <summary>NetHASP by IP address for TCP/IP: server IP address missing or invalid</summary>
		HASPERR_MISSING_IP_ADDR,
		/// <summary>freeing memory failed</summary>
		HASPERR_CANT_FREE_MEM = 22
	}
}
