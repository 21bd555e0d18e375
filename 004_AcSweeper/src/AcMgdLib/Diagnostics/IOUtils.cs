using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace AcMgdLib.Diagnostics;

public static class IOUtils
{
    /// <summary>
    /// Checks whether or not the file or directory indicated by <paramref name="filePath"/> can be written to.
    /// If the file does not exist it will test the write permissions by creating and deleting a new file if it is allowed.
    /// </summary>
    /// <param name="filePath">File or directory to check write permission</param>
    /// <returns>true if the user has permissions to write to the file or directory</returns>
    public static bool IsWriteEnabled(string filePath, out string error)
    {
        error = string.Empty;
        try
        {
            // A bare file name has no directory and is rejected; for example, "a.log" fails.
            var dir = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(dir))
            {
                error = "Error: Invalid file path.";
                return false;
            }

            if (!Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (UnauthorizedAccessException)
                {
                    error = "Error: Insufficient directory create permissions.";
                    return false;
                }
                catch (SecurityException)
                {
                    error = "Error: directory creation failed (Security).";
                    return false;
                }
                catch (IOException e)
                {
                    error = "Error: Failed to create directory - " + e.Message;
                    return false;
                }
            }

            if (File.Exists(filePath))
            {
                // Append with no sharing fails while another process holds the file, and that
                // lands in the locked-file catch below.
                using (new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.None))
                    return true;
            }

            // A missing file is created with a 1-byte buffer and DeleteOnClose, so the probe
            // leaves no file behind.
            using (File.Create(filePath, 1, FileOptions.DeleteOnClose))
                return true;
        }
        catch (UnauthorizedAccessException)
        {
            error = "Error: cannot write to the file or directory.";
        }
        catch (SecurityException)
        {
            error = "Error: cannot write to the file or directory (Security).";
        }
        catch (IOException ex) when (IsFileLocked(ex))
        {
            error = "Error: The file is locked or in use by another process.";
        }
        catch (Exception ex)
        {
            error = "Error: " + ex.Message;
        }

        return false; //if exception we return false and let caller know
    }

    private static bool IsFileLocked(IOException ex)
    {
        // Sharing violation: 0x80070020 / Lock violation: 0x80070021
        int hr = Marshal.GetHRForException(ex) & 0xFFFF;
        return hr == 0x20 || hr == 0x21;
    }
}
