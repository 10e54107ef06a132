/*
 * Keeps the four corners of a bounding box and a rotation centre at its middle, hit-tests pointer
 * picks against them, and turns pointer moves into a rotation angle and matrix. HitTest records
 * which part was hit as flags in buttonGiven and, on a centre hit, starts a WinForms timer.
 * timer_Tick then switches the mode to object rotation and raises OnOverRotationCenter if the last
 * HitTest still hit the centre. Move reads the flags to decide whether to recompute rotAmount and
 * rotationMatrix, and clears them otherwise. Render draws the box, coloured by groupActive and
 * grabbed, with axis arms around the centre, and Dispose releases the timer.
 */
using System;
using System.Drawing;


using GarviZo;
using PririRen;
using Unit = GarviZo.Unit;


namespace ValtaVel
{
    public partial class RotationHandles : IDisposable
    {
        public GarviZo.Unit.Degree RotAmount { get { return rotAmount; } }
        public GarviZo.BasicMatrix Rotation { get { return rotationMatrix; } }
        /// <summary>
        /// Subscribers are kept in onOverRotationCenter and called by timer_Tick.
        /// </summary>
        public event OnOverRotationCenterHandle OnOverRotationCenter
        {
            add { onOverRotationCenter += value; }
            remove { onOverRotationCenter -= value; }
        }
        public GarviZo.BasicPoint RotationCenter { get { return rotCenter; } }
        public bool Grabbed { get { return grabbed; } }
        public bool GroupActive
        {
            get { return groupActive; }
            set { groupActive = value; }
        }

        /// <summary>
        /// Backing delegate for OnOverRotationCenter; it is null while nobody subscribes, which
        /// timer_Tick checks before switching the mode.
        /// </summary>
        OnOverRotationCenterHandle onOverRotationCenter;                    
        /// <summary>
        /// Started by a centre hit in HitTest and stopped by timer_Tick; its interval is never set
        /// here, so the WinForms default of 100 ms applies and ticks run on the UI thread.
        /// </summary>
        System.Windows.Forms.Timer timer;                                           

        /// <summary>
        /// Box corners and rotation centre; Transform moves them in place, and HitTest and Render
        /// read them.
        /// </summary>
        BasicPoint topleft, topright, bottomright, bottomleft, rotCenter;           
        BasicMatrix rotationMatrix;                                                 
        /// <summary>
        /// Last computed angle, kept in [0, 360) by Move.
        /// </summary>
        Unit.Degree rotAmount;                                                      
        /// <summary>
        /// Mode flags. HitTest adds to them with |=, so a centre hit and a later object hit can
        /// both be set; the sentinel pick, CancelMove and a non-rotating Move clear them.
        /// </summary>
        HandleMode buttonGiven = HandleMode.None;                 

        /// <summary>
        /// Results of the last HitTest. A centre hit returns before mouseDownOnObject is tested, so
        /// mouseDownOnObject keeps its earlier value.
        /// </summary>
        bool mouseDownOnObject = false, mouseDownOnRotCenter = false;               
        bool groupActive = false;                                                   
        bool grabbed = false;                                                       

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RotationHandles(BoundingBox b)
        {
            topleft = b.topleft;
            topright = b.topright;
            bottomleft = b.bottomleft;
            bottomright = b.bottomright;
            rotCenter = (topleft + bottomright) / 2.0;
            timer = new System.Windows.Forms.Timer();
            rotationMatrix = new BasicMatrix();
            rotAmount = new Unit.Degree();

            timer.Tick += timer_Tick;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void timer_Tick(object sender, EventArgs e)
        {       

                if(mouseDownOnRotCenter == true && buttonGiven == HandleMode.RotateCenter) 
            {
                if(onOverRotationCenter != null)                        
                {
                    buttonGiven = HandleMode.RotateObject;             
                    onOverRotationCenter(this, EventArgs.Empty);

                }
                timer.Stop();
            }
        }

        [Flags]
        private enum HandleMode                    
        {
            None = 0,                                       
            RotateCenter = 1,                               
            RotateObject = 2,                               
            Custom = 4,                                     
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HitTest(BasicInfiniteLine pick, double pixelSize)                                                           
        {

            if (pick.x == double.MinValue && pick.y == double.MinValue)    
            {                                                              
                buttonGiven = HandleMode.None;
                return true;
            }

            mouseDownOnRotCenter = pick.source.IsCloseTo(rotCenter, pixelSize * 2);                                             

            if (mouseDownOnRotCenter == true)                                                                                   
            {
                buttonGiven |= HandleMode.RotateCenter;                                                                
                // timer_Tick tells the listeners if the pointer is still held on the centre.
                timer.Start();
                return true;
            }

            mouseDownOnObject = pick.source.IsWithinRectangle(topleft, topright, bottomright, bottomleft);                      

            if (mouseDownOnObject == true)
            {
                buttonGiven |= HandleMode.RotateObject;                                                                
                return true;
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Grab(bool take)                                             
        {
            grabbed = take;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Move(BasicInfiniteLine target)                              
        {
            #region determine what to do here
            bool rotCall = ((buttonGiven & HandleMode.RotateObject) != 0);
            bool rotate = false;

            rotate = mouseDownOnObject && rotCall;

            if (groupActive == true && rotate == false)
                rotate = ((buttonGiven & HandleMode.RotateObject) != 0);

            #endregion

            if (rotate == true)                                                                                                 
            {

                // The angle is the difference between the angles Via reports from the centre to
                // the pick's source and from the centre to a point 100 units back along the pick's
                // direction ab.
                rotAmount.angle = (rotCenter.Via(target.source).angle.angle -                                   
                                   rotCenter.Via(target.source - (target.ab * 100.0)).angle.angle);


                // Brings the angle into [0, 360): -30 becomes 330, and 20 goes up to 380 and back
                // down to 20.
                while (rotAmount < 45.0)                                                                                        
                    rotAmount += 360.0;
                while (rotAmount >= 360.0)
                    rotAmount -= 360.0;

                // The matrix is rebuilt from the normalised angle on every rotating move.
                rotationMatrix = BasicMath.RotationTransform2D(rotAmount);
            }
            else
            {
                // After this, Move does nothing until a new HitTest sets the flags again.
                buttonGiven = HandleMode.None;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Transform(BasicMatrix m)                                                        
        {
            Transform(m, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Transform(BasicMatrix m, bool ignoreCenter)                                     
        {
            topleft.NtransformBy(m);
            topright.NtransformBy(m);
            bottomleft.NtransformBy(m);
            bottomright.NtransformBy(m);

            if(ignoreCenter == false)                                                               
            rotCenter.NtransformBy(m);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CancelMove()                                                
        {
            buttonGiven = HandleMode.None;
            Move(null);                                                         
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Render(IGeometryRenderer device)
        {
            int colorCode = groupActive ? 0x440000CC : unchecked((int)0x88FF0000);
            if (grabbed)
                colorCode = 0x44FEFE00;

            device.RenderRectangle(topleft, topright, bottomright, bottomleft, colorCode);

            if (groupActive == false)
            {
                // A copy of the centre is passed by reference; RenderTranslationArrow only reads
                // it.
                BasicPoint translatedCenter = rotCenter;
                RenderTranslationArrow(device, ref translatedCenter);

                RenderRotHandleArrow(device);

            }
            else
            {
                RenderRotHandleArrow(device);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RenderRotHandleArrow(IGeometryRenderer device)
        {
            BasicPoint translatedCenter = rotCenter;
            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorY * rotationArmLength, 6.0, Color.FromArgb(0xFF, 0xDD, 0, 0));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorY * rotationArmLength, 6.0, Color.FromArgb(0xFF, 0xDD, 0, 0));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorX * rotationArmLength, 6.0, Color.FromArgb(0xFF, 0, 0xDD, 0));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorX * rotationArmLength, 6.0, Color.FromArgb(0xFF, 0, 0xDD, 0));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorY * rotationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorY * rotationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorX * rotationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorX * rotationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorXY * rotationArmLength, 6.0, Color.FromArgb(0xFF, 0, 0, 0xDD));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorXY * rotationArmLength, 6.0, Color.FromArgb(0xFF, 0, 0, 0xDD));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorXY * rotationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorXY * rotationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RenderTranslationArrow(IGeometryRenderer device, ref BasicPoint translatedCenter)
        {
            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorY * translationArmLength, 6.0, Color.FromArgb(0xFF, 0xDD, 0, 0));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorY * translationArmLength, 6.0, Color.FromArgb(0xFF, 0xDD, 0, 0));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorX * translationArmLength, 6.0, Color.FromArgb(0xFF, 0, 0xDD, 0));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorX * translationArmLength, 6.0, Color.FromArgb(0xFF, 0, 0xDD, 0));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorXY * translationArmLength, 6.0, Color.FromArgb(0xFF, 0, 0, 0xDD));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorXY * translationArmLength, 6.0, Color.FromArgb(0xFF, 0, 0, 0xDD));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorY * translationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorY * translationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorX * translationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorX * translationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));

            device.RenderLine(translatedCenter, translatedCenter + BasicMath.UnitVectorXY * translationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            device.RenderLine(translatedCenter, translatedCenter - BasicMath.UnitVectorXY * translationArmLength, 2.0, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
        }

        #region Dispose

        public bool Disposed { get; private set; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
        }
        #endregion
    }
}
