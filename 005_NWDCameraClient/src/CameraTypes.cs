namespace NWDCameraClient
{
    /// <summary>
    /// Indicates make of camera
    /// </summary>
    public enum CameraTypes
    {
        /// <summary>
        /// Zero, so an unset CameraTypes field reads as Invalid.
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// Implicitly 1; later members follow in declared order.
        /// </summary>
        Canon,
        Webcam,
        PiRaw,
        IPCam
    }
}
