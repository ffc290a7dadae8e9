/*
 * Builds the path for a new temporary file in a per-application folder under the system temp
 * directory, named after the entry assembly or a fixed fallback. The folder is created if it does
 * not exist, and then random GUID names are tried until one is not already taken. Only the path is
 * returned, so the caller must create the file itself.
 */
using System;
using System.IO;
using System.Reflection;

namespace LorbeTor
{
    public class FileHelper
    {
        public static string GetTempFileName()
        {
            string ty = Assembly.GetEntryAssembly().GetName().Name;
            if (string.IsNullOrEmpty(ty)) ty = "SampleVendor.example";

            string tempRootPath = Path.GetTempPath();
            if (string.IsNullOrEmpty(tempRootPath)) throw new Exception("Path.GetTempPath jest pusty!");

            string tempPath = Path.Combine(tempRootPath, ty);
            if (!Directory.Exists(tempPath))
            {
                try
                {
                    Directory.CreateDirectory(tempPath);
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format("Utworzenie katalogu tymczasowego '{0}' nie powiodło się: {1}", tempPath, ex.Message), ex);
                }
            }

            string result = "";
            // The counter drops before each existence check, so at most 31 names are checked; the
            // 32nd draw throws without being checked.
            int attempts = 32;

            do
            {
                result = Path.Combine(tempPath, Guid.NewGuid().ToString());
                attempts--;
                if (attempts == 0) throw new Exception(String.Format("Nie udało się utworzyć pliku tymczasowego '{0}': plik istnieje", result));
            }
            while (System.IO.File.Exists(result));

            return result;
        }
    }
}
