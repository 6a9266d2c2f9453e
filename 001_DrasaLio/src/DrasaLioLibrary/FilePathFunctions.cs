/*
 * Tests whether a folder accepts new files by creating and at once deleting a randomly named one;
 * any exception, such as a missing folder, gives false.
 */
namespace DrasaLio.Library
{
    public static class FilePathFunctions
    {
        public static bool IsFolderWritable( string folder)
        {
            try
            {
                File.Create(Path.Combine(folder, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose).Dispose();

                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
