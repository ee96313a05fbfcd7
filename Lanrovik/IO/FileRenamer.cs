using System;
using System.IO;

namespace Lanrovik.IO
{

    /// <summary>
    /// Renames every file the walk reports by replacing ReplaceText with ReplaceWith in its file
    /// name.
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
            // Only the file name is rewritten; the folders in the path stay as they are. An
            // empty ReplaceText renames nothing.
            string fileName = Path.GetFileName(name);
            if(ReplaceText.Length > 0 && fileName.IndexOf(ReplaceText) >= 0) 
            {
                string newName = Path.Combine(Path.GetDirectoryName(name), fileName.Replace(ReplaceText, ReplaceWith));
                // If the move throws, the exception is caught in Search and the rest of that
                // folder's files are skipped.
                File.Move(name, newName);
            }
        }


    }
}
