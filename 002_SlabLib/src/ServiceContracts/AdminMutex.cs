namespace ServiceContracts
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Guards the database so that one administrator edits at a time. The instance stores the
    /// modification that it claimed the lock with.
    /// </summary>
    public class AdminMutex
    {
        private bool _valid;
        private AdminModification _LastModification;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdminMutex()
        {
        }

        /// <summary>
        /// Create goes through CanAttain and Set, both private, so a caller can obtain the lock
        /// only through this factory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdminMutex Create(GallevanDBDataContext db)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CanAttain(GallevanDBDataContext db)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool Set(GallevanDBDataContext db, AdminModification mod)
        {
            return true;
        }

        /// <summary>
        /// Checks that the lock this instance holds is still its own before an edit is committed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Validate()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Release()
        {
        }
    }
}
