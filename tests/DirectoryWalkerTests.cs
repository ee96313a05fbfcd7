/*
 * Checks DirectoryWalker's search, which reports each matching file and each subfolder through
 * events, and FileRenamer, which renames files as it walks. The constructor builds a fresh
 * temporary tree for every test, since xUnit makes a new instance per test, and Dispose deletes it
 * with everything in it. The event handlers strip the root and its separator from the full paths,
 * so the expected lists do not depend on the temporary location.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lanrovik.IO;
using Xunit;

namespace Tests
{
    public class DirectoryWalkerTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps separate test instances and runs from sharing one folder.
        /// </summary>
        string coRoot = Path.Combine(Path.GetTempPath(), "walker-" + Guid.NewGuid().ToString("N"));

        public DirectoryWalkerTests()
        {
            // The tree holds old-a.pgn and b.txt at the root and old-c.pgn in sub.
            Directory.CreateDirectory(Path.Combine(coRoot, "sub"));
            File.WriteAllText(Path.Combine(coRoot, "old-a.pgn"), "");
            File.WriteAllText(Path.Combine(coRoot, "b.txt"), "");
            File.WriteAllText(Path.Combine(coRoot, "sub", "old-c.pgn"), "");
        }

        public void Dispose()
        {
            Directory.Delete(coRoot, true);
        }

        [Fact]
        public void FindsMatchingFilesAndWithRecursiveTheSubfolders()
        {
            DirectoryWalker walker = new DirectoryWalker();
            List<string> found = new List<string>();
            walker.FoundFileEvent += delegate (string name) { found.Add(name.Substring(coRoot.Length + 1)); };
            walker.FoundDirectoryEvent += delegate (string name) { found.Add("dir " + name.Substring(coRoot.Length + 1)); };

            // Without recursion only the root is searched, and b.txt does not match *.pgn.
            walker.Search(Path.Combine(coRoot, "*.pgn"), false);
            Assert.Equal(new[] { "old-a.pgn" }, found);

            found.Clear();
            walker.Recursive = true;
            // Search with no arguments repeats the last pattern, now recursively. The expected
            // order is the root's files, then the folder event for sub, then the files inside it;
            // sub is reported even though its name does not match *.pgn.
            walker.Search();
            Assert.Equal(new[] { "old-a.pgn", "dir sub", Path.Combine("sub", "old-c.pgn") }, found);

            // A bare pattern searches the current folder.
            found.Clear();
            string current = Directory.GetCurrentDirectory();
            try
            {
                // The current directory belongs to the whole process, so finally restores it even
                // if the search throws.
                Directory.SetCurrentDirectory(coRoot);
                DirectoryWalker bare = new DirectoryWalker();
                bare.FoundFileEvent += delegate (string name) { found.Add(Path.GetFileName(name)); };
                bare.Search("*.txt", false);
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
            Assert.Equal(new[] { "b.txt" }, found);
        }

        [Fact]
        public void FileRenamerRenamesTheFilesWhosePathHoldsTheText()
        {
            Directory.CreateDirectory(Path.Combine(coRoot, "old-d"));
            File.WriteAllText(Path.Combine(coRoot, "old-d", "old-e.pgn"), "");
            FileRenamer renamer = new FileRenamer();
            renamer.ReplaceText = "old-";
            renamer.ReplaceWith = "new-";
            // Only names holding old- change: old-a and old-c become new-, b.txt stays as it is,
            // and inside old-d only the file is renamed while the folder keeps its name.
            renamer.Search(Path.Combine(coRoot, "*.*"), true);
            Assert.True(File.Exists(Path.Combine(coRoot, "new-a.pgn")));
            Assert.True(File.Exists(Path.Combine(coRoot, "sub", "new-c.pgn")));
            Assert.True(File.Exists(Path.Combine(coRoot, "b.txt")));
            Assert.False(File.Exists(Path.Combine(coRoot, "old-a.pgn")));
            Assert.True(File.Exists(Path.Combine(coRoot, "old-d", "new-e.pgn")));
        }
    }
}
