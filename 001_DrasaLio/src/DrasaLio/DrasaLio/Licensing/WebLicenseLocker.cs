#nullable enable
using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DrasaLio.Licensing;

namespace DrasaLio
{
    //sqlserver specific locker, uses sql server application locks 
    //to serialize license lock updates across clustered members
    //single server hosts rely on the in-memory lock only
    class SqlServerLocker : IDisposable
    {
        SqlConnection? _conn;

        internal SqlServerLocker(string _connectionstring)
        {
            _conn = new SqlConnection(_connectionstring);
            _conn.Open();
        }
        static void SetupReleaseLock(SqlCommand cmd)
        {
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText = "sp_releaseapplock";
            cmd.Parameters.Add(new SqlParameter("Resource", WebLicenseLocker.LockedLicenses));
            cmd.Parameters.Add(new SqlParameter("LockOwner", "Session"));
            cmd.CommandTimeout = 5;
        }
        static void SetupLock(SqlCommand cmd)
        {
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText = "sp_getapplock";
            cmd.Parameters.Add(new SqlParameter("Resource", WebLicenseLocker.LockedLicenses));
            cmd.Parameters.Add(new SqlParameter("LockMode", "Exclusive"));
            cmd.Parameters.Add(new SqlParameter("LockOwner", "Session"));
            cmd.CommandTimeout = 5;
        }
        internal void GetLock()
        {
            try
            {
                var cmd = _conn!.CreateCommand();
                SetupLock(cmd);
                cmd.ExecuteNonQuery();
            }
            catch (Exception x)
            {
                throw new TimeoutException($"Licenses: Failed to get cluster lock for {WebLicenseLocker.LockedLicenses}");
            }
        }

        internal void ReleaseLock()
        {
            try
            {
                var cmd = _conn!.CreateCommand();
                SetupReleaseLock(cmd);
                cmd.ExecuteNonQuery();
            }
            catch (Exception x)
            {
                throw new TimeoutException($"Licenses: Failed to release cluster lock for {WebLicenseLocker.LockedLicenses}");
            }
        }
        public void Dispose()
        {
            if (_conn != null)
            {
                _conn.Close();
                _conn = null;
            }
        }
    }

    public class WebLicenseLocker : ILicenseLockProvider
    {
        const string ESCAPED_BS = "%bs%";
        internal const string LockedLicenses = "SQWebLockedLicenses";
        readonly object inMemoryLock = new object(); //backup for in memory simple hosts
        readonly string _lockDbConnectionString; //optional for prod - connection string to SQL Server lock database

        private bool Clustered => !string.IsNullOrWhiteSpace(_lockDbConnectionString);
        SqlServerLocker? _locker;
        IDistributedCache LockCache { get; set; }


        public WebLicenseLocker(IDistributedCache lockCache, string lockDbConnectionString = "")
        {
            _lockDbConnectionString = lockDbConnectionString;
            LockCache = lockCache;
        }

        public void Dispose(bool isDisposing)
        {
           
        }

        private bool TestLock(string lockName, bool releaseLock, bool updateCollection)
        {
            //lockname is the key to the object we are trying to lock   
            var returnVal = false;

                try
                {          
                    if (releaseLock)
                    {
                        RemoveLicenseLock(lockName);
                    }
                    else
                    {                       
                        if (string.IsNullOrEmpty(LockCache.GetString(lockName))) returnVal = true;
                        if (updateCollection) AddLicenseLock(lockName);
                    }
                }
                catch (Exception ex)
                {
                    returnVal = false;
                }
    
            return returnVal;
        }

        bool IsLocked(string lockName)
        {
            return !string.IsNullOrEmpty(LockCache.GetString(lockName));
        }

        void SetLicenseLocks(IList<string> locks)
        {
            var collection = string.Join(",", locks);
            LockCache.SetString(LockedLicenses, collection);
        }

        bool AddLicenseLock(string lockName)
        {
            var currentLocks = GetLicenseLocks();
            if (!currentLocks.Contains(lockName))
            {
                LockCache.SetString(lockName, lockName);
                currentLocks.Add(lockName);
                SetLicenseLocks(currentLocks);
                return true;
            }
            return false;
        }

        void RemoveLicenseLock(string lockName)
        {
            var s = LockCache.GetString(LockedLicenses);
            if (!string.IsNullOrEmpty(s))
            {
                var currentLocks = s.Split(",").ToList();
                if (currentLocks.Contains(lockName))
                {
                    LockCache.Remove(lockName);
                    currentLocks.Remove(lockName);
                    SetLicenseLocks(currentLocks);
                }
            }
        }

        public bool LockLicense(string lockName)
        {
            lock (inMemoryLock)
            {
                GetClusterLock();
                var returnVal = TestLock(lockName, false, true);
                ReleaseClusterLock();               
                return returnVal;
            }
        }

        public void UnlockLicense(string user)
        {
            lock (inMemoryLock)
            {
                GetClusterLock();
                var collections = GetLicenseLocks();
                foreach (var lockName in collections)
                {
                    var dash1 = lockName.IndexOf('-');
                    var dash2 = lockName.IndexOf('-', dash1 + 1);
                    if (lockName.Substring(dash2 + 1).Replace(ESCAPED_BS, "\\").ToUpper() == user.ToUpper())
                    {
                        TestLock(lockName, true, true);
                    }
                }
                ReleaseClusterLock();
            }
        }

        public IList<string> GetLicenseLocks()
        {
            IList<string> returnVal = new List<string>();
            var hash = LockCache.GetString(LockedLicenses);
            if (!string.IsNullOrEmpty(hash))
            {
                var licenses = hash.Split(",");
                foreach (var license in licenses)
                {
                    if (IsLocked(license)) returnVal.Add(license);
                }
            }
            return returnVal;
        }

        private void GetClusterLock()
        {
            if (Clustered)
            {
                if (_locker == null)
                {
                    _locker = new SqlServerLocker(_lockDbConnectionString);
                }
                _locker.GetLock();
            }
        }

        private void ReleaseClusterLock()
        {
            if (Clustered)
            {
                _locker!.ReleaseLock();
            }
        }


    }
}
