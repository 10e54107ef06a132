/*
 * Claims the database's administrative lock for the current login and later checks that it still
 * holds it. Create succeeds only when no other login holds a row in ssAdmin.globalMutex; it then
 * creates the lock and stores a fresh modification record. Validate compares the stored record
 * with its own, and Release frees the lock once.
 */
namespace ServiceContracts
{
    using System.Linq;
    using System.Runtime.CompilerServices;

    public class AdminMutex
    {
        private bool _valid;
        private AdminModification _LastModification;
        private GallevanDBDataContext _db;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AdminMutex()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdminMutex Create(GallevanDBDataContext db)
        {
            if (!CanAttain(db))
                return null;
            AdminModification mod = new AdminModification(db);
            if (!Set(db, mod))
                return null;
            return new AdminMutex { _valid = true, _LastModification = mod, _db = db };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CanAttain(GallevanDBDataContext db)
        {
            // Rows held by the current login do not block, so the same login can claim the lock
            // again.
            return db.ExecuteQuery<int>("SELECT COUNT(*) FROM ssAdmin.globalMutex WHERE holder <> SUSER_NAME()").Single() == 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool Set(GallevanDBDataContext db, AdminModification mod)
        {
            if (!db.CreateMutex())
                return false;
            db.LastAdminModification = mod.Serialize();
            return db.SetTableProperty(AdminModification.PropertyTable, AdminModification.PropertyName, db.LastAdminModification);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Validate()
        {
            if (_valid)
            {
                AdminModification last = AdminModification.GetLastModification(_db);
                // Once false, _valid stays false; a record written by any later Create no longer
                // matches this one, so the earlier holder then fails validation.
                _valid = _db.ValidateMutex() && last != null && last.Serialize() == _LastModification.Serialize();
            }
            return _valid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Release()
        {
            if (!_valid)
                return;
            _db.ReleaseMutex();
            _valid = false;
        }
    }
}
