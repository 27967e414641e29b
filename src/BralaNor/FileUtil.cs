/*
 * Wraps System.IO and Unity's Application folders in static helpers: directory and file create and
 * delete calls that check existence first, and path builders that join a Unity base folder, an
 * optional subfolder and a file name with forward slashes. Only the two-argument persistent and
 * temporary cache builders also create the subfolder, so the returned path can be written at once.
 */
using System.IO;
using UnityEngine;

namespace BralaNor
{
    public class FileUtil
    {
        public FileUtil()
        {
        }

        //Dir
        public static void DirCreate(string dirpath)
        {
            if(!Directory.Exists(dirpath))
            {
                Directory.CreateDirectory(dirpath);
            }
        }
        public static void DirDelete(string dirpath)
        {
            if(Directory.Exists(dirpath))
            {
                // Without the recursive flag this removes only an empty directory; a non-empty one
                // throws an IOException.
                Directory.Delete(dirpath);
            }
        }

        //File
        public static void FileCreate(string filepath)
        {
            FileInfo file = new FileInfo(filepath);
            if(file.Exists)
            {
                // Deleting first means the call always ends with a new zero-length file, even if
                // one existed.
                file.Delete();
            }
            // Create returns an open FileStream; closing it at once keeps the file from staying
            // locked.
            file.Create().Close();
        }
        public static void FileDelete(string filepath)
        {
            FileInfo file = new FileInfo(filepath);
            if(file.Exists)
            {
                file.Delete();
            }
        }
        public static bool FileIsExists(string filepath)
        {
            FileInfo file = new FileInfo(filepath);
            if(file.Exists)
            {
                return true;
            }
            return false;
        }

        //path
        public static string FileDataPath(string filename)
        {
            // No separators are trimmed, so a filename such as "/a.txt" yields a doubled slash
            // after dataPath.
            return string.Format("{0}/{1}", Application.dataPath, filename);
        }
        public static string FileDataPath(string dir, string filename)
        {
            return string.Format("{0}/{1}/{2}", Application.dataPath, dir, filename);
        }
        public static string FileStreamAssetsPath(string filename)
        {
            return string.Format("{0}/{1}", Application.streamingAssetsPath, filename);
        }
        public static string FileStreamAssetsPath(string dir, string filename)
        {
            return string.Format("{0}/{1}/{2}", Application.streamingAssetsPath, dir, filename);
        }
        public static string FilePersistentPath(string filename)
        {
            return string.Format("{0}/{1}", Application.persistentDataPath, filename);
        }
        public static string FilePersistentPath(string dir, string filename)
        {
            // The subfolder is made only if missing; dir "saves" and filename "1.dat" give
            // persistentDataPath/saves/1.dat.
            if (!Directory.Exists(string.Format("{0}/{1}/", Application.persistentDataPath, dir)))
            {
                Directory.CreateDirectory(string.Format("{0}/{1}/", Application.persistentDataPath, dir));
            }
            return string.Format("{0}/{1}/{2}", Application.persistentDataPath, dir, filename);
        }
        public static string FileTempCachePath(string filename)
        {
            return string.Format("{0}/{1}", Application.temporaryCachePath, filename);
        }
        public static string FileTempCachePath(string dir, string filename)
        {
            // Same as the persistent version but under temporaryCachePath.
            if (!Directory.Exists(string.Format("{0}/{1}/", Application.temporaryCachePath, dir)))
            {
                Directory.CreateDirectory(string.Format("{0}/{1}/", Application.temporaryCachePath, dir));
            }
            return string.Format("{0}/{1}/{2}", Application.temporaryCachePath, dir, filename);
        }
    }
}
