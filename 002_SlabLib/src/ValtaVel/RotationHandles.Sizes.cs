namespace ValtaVel
{
    /// <summary>
    /// Told when the pointer rests on the rotation centre.
    /// </summary>
    public delegate void OnOverRotationCenterHandle(object sender, System.EventArgs e);

    public partial class RotationHandles
    {
        /// <summary>
        /// Arm length of the translation arrows: a quarter of the box's diagonal.
        /// </summary>
        double translationArmLength
        {
            get { return topleft.Distance(bottomright) / 4; }
        }

        /// <summary>
        /// Arm length of the rotation cross: a quarter of the translation arrows'.
        /// </summary>
        double rotationArmLength
        {
            get { return translationArmLength / 4; }
        }
    }
}
