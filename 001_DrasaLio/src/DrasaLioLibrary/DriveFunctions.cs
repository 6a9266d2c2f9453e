/*
 * Reads a volume serial number through the Win32 GetVolumeInformation call. When given a single
 * drive letter, it first resolves that letter through WNetGetConnection to the network path it is
 * mapped to, if there is one. GetPathForMappedDrive accepts either a bare letter such as "C" or
 * the "C:" form.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace DrasaLio.Library
{
    public static class DriveFunctions
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern long GetVolumeInformation( string PathName, StringBuilder VolumeNameBuffer, uint VolumeNameSize, ref uint VolumeSerialNumber, ref uint MaximumComponentLength, ref uint FileSystemFlags, StringBuilder FileSystemNameBuffer, uint FileSystemNameSize);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        static extern uint WNetGetConnection(string lpLocalName, StringBuilder lpRemoteName, ref int lpnLength);

        public static string GetVolumeSerial(string driveLetter)
        {
            if (OperatingSystem.IsWindows())
            {
                //Not cross platform, only run on Windows.
                uint serialNumber = 0;
                uint maxCompLength = 0;
                StringBuilder VolLabel = new StringBuilder(256); // Label
                uint VolFlags = 0;
                StringBuilder FSName = new StringBuilder(256); // File System Name
                string driveName;

                // A bare letter becomes "C:". If it is mapped, the remote path is passed through
                // StringFunctions.AddBS and queried; otherwise the local root "C:\" is queried.
                if (driveLetter.Length == 1)
                {
                    driveLetter += ":";
                    driveName = GetPathForMappedDrive(driveLetter);
                    if (String.IsNullOrEmpty(driveName))
                    {
                        driveName = driveLetter + "\\";
                    }
                    else
                    {
                        driveName = StringFunctions.AddBS(driveName);
                    }
                }
                else
                {
                    driveName = StringFunctions.AddBS(driveLetter);
                }

                // The return value is discarded, so the serial returned is whatever serialNumber
                // holds after the call, starting from 0. Both text buffers are passed with their
                // 256-character capacity.
                _ = GetVolumeInformation(driveName, VolLabel, (uint)VolLabel.Capacity, ref serialNumber, ref maxCompLength, ref VolFlags, FSName, (uint)FSName.Capacity);

                // The unsigned serial is returned as plain decimal digits.
                return Convert.ToString(serialNumber);
            }
            else
            {
                //Hard coded number, Windows only
                return "1234567890";
            }

        }

        public static string GetPathForMappedDrive(string driveLetter)
        {
            string result;

            int capacity = 256;
            StringBuilder sb = new StringBuilder(capacity);
            // Lets callers pass "C" or "C:"; WNetGetConnection is given the colon form of the
            // local device name.
            if (driveLetter.Length == 1)
            {
                driveLetter += ":";
            }

            // A return of 0 means success and the buffer holds the remote name; any other code,
            // such as for a drive that is not mapped, yields an empty string.
            if (WNetGetConnection(driveLetter, sb, ref capacity) == 0)
            {
                result = sb.ToString();
            }
            else
            {
                result = String.Empty;
            }

            return result;
        }
    }
}
