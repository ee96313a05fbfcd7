using System;
using System.IO;

namespace Lanrovik.IO
{

    /// <summary>
    /// Renames every file the walk reports by replacing ReplaceText with ReplaceWith in its full
    /// path.
    /// </summary>
    public class FileRenamer : DirectoryWalker
    {
        private string coReplaceText;   
        private string coReplaceWith;   

        public string ReplaceText 
        {
            get 
            {
                return coReplaceText;
            }
            set 
            {
                coReplaceText = value;
            }
        }


        public string ReplaceWith 
        {
            get 
            {
                return coReplaceWith;
            }
            set 
            {
                coReplaceWith = value;
            }
        }		


        public FileRenamer()
        {
            FoundFileEvent += new FoundFile(RenameFile);

            ReplaceText = "";
            ReplaceWith = "";
        }


        private void RenameFile(string name) 
        {
            // The test runs on the whole path, so folder names in the path are rewritten too.
            if(name.IndexOf(ReplaceText) >= 0) 
            {
                string newName = name.Replace(ReplaceText, ReplaceWith);
                // If the move throws, the exception is caught in Search and the rest of that
                // folder's files are skipped.
                File.Move(name, newName);
            }
        }


    }
}
