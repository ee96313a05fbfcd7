/*
 * Walks a folder tree and reports what it finds through two events. Each file matching FilePattern
 * goes to FoundFileEvent, and when Recursive is set each subfolder goes to FoundDirectoryEvent
 * just before its own contents are searched. The public Search() starts at DirectoryName, while
 * Search(filename, recursive) first sets DirectoryName, FilePattern and Recursive from a path with
 * a pattern and then calls it. A folder's files are reported before its subfolders, and handlers
 * must be attached before a search starts because the events are read as the walk runs.
 */
using System;
using System.IO;

namespace Lanrovik.IO
{
    public class DirectoryWalker
    {
        private   string coDirectoryName;
        private   string coDirectoryPattern;
        private   string coFilePattern;
        private   bool   coRecursive;

        /// <summary>
        /// Handlers get each path as Directory.GetFiles or Directory.GetDirectories returns it,
        /// joined to the folder being searched, so a relative DirectoryName gives relative paths.
        /// </summary>
        public delegate void FoundFile(string fileName);
        public delegate void FoundDirectory(string directoryName);

        public event FoundFile FoundFileEvent;
        public event FoundDirectory FoundDirectoryEvent;


        #region Property definitions

        public string DirectoryName
        {
            get
            {
                return coDirectoryName;
            }
            set
            {
                coDirectoryName = value;
            }
        }


        public string DirectoryPattern
        {
            get
            {
                return coDirectoryPattern;
            }
            set
            {
                coDirectoryPattern = value;
            }
        }


        public string FilePattern
        {
            get
            {
                return coFilePattern;
            }
            set
            {
                coFilePattern = value;
            }
        }


        public bool Recursive
        {
            get
            {
                return coRecursive;
            }
            set
            {
                coRecursive = value;
            }
        }

        #endregion


        /// <summary>
        /// Default constructor
        /// </summary>
        public DirectoryWalker()
        {
            // By default the search looks at the root folder named by the platform's separator, is
            // not recursive, and matches every file against "*.*".
            DirectoryName    = Path.DirectorySeparatorChar.ToString();
            DirectoryPattern = null;
            FilePattern      = "*.*";
            Recursive        = false;
        }


        /// <summary>
        /// Searches for the files and directories
        /// </summary>
        /// <param name="directoryName"></param>
        private void Search(string directoryName) 
        {
            // Any exception while listing a folder, such as one that cannot be read, is written to
            // the console and ends the walk of that folder only; because each recursive call has
            // its own try, the caller's loop moves on to the next sibling.
            try 
            {

                SearchFiles(directoryName);
                if (Recursive) 
                {
                    // Subfolders are listed without any pattern, so FilePattern filters files
                    // only.
                    foreach (string dirName in Directory.GetDirectories(directoryName)) 
                    {
                        if (FoundDirectoryEvent != null)
                            FoundDirectoryEvent(dirName);

                        Search(dirName);
                    }
                }
            }
            catch (Exception e) 
            {
                System.Console.WriteLine(e.Message);
            }
        }


        /// <summary>
        /// Searches for the files.
        /// </summary>
        /// <param name="directoryName"></param>
        private void SearchFiles(string directoryName) 
        {
            foreach (string fileName in Directory.GetFiles(directoryName, FilePattern)) 
            {
                if (FoundFileEvent != null)
                    FoundFileEvent(fileName);
            }
        }


        /// <summary>
        /// Searches for files and directories
        /// </summary>
        public void Search() 
        {
            Search(DirectoryName);
        }


        /// <summary>
        /// Searches for a file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="recursive"></param>
        public void Search(string filename, bool recursive ) 
        {
            // Splits the path into folder and pattern. Example: "C:\logs\*.txt" gives
            // DirectoryName "C:\logs" and FilePattern "*.txt"; a bare "*.txt" searches the current
            // folder. These values stay set for later calls to Search().
            DirectoryName = Path.GetDirectoryName(filename);
            if (DirectoryName == "")
                DirectoryName = ".";
            FilePattern = Path.GetFileName(filename);
            Recursive = recursive;
            Search();
        }
    }
}
