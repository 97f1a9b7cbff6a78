/*
 * Builds an in-memory tree that mirrors a directory on disk: each node holds its subfolder nodes
 * and the UPFileNode objects for its files, keeping only files whose data is not empty.
 * FillFolderTree or GetImageData is called on a root node; each clears the node, names it from the
 * directory, loads that directory's files in parallel, then hands over to a recursive helper that
 * walks the subfolders depth first. GetImageData also renders each matching UPUnipen sample into a
 * bitmap and appends it with its label to a caller-supplied list. The root's ParallelOptions limit
 * every parallel file loop of a walk, and all list additions in that walk lock the root node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks; // Needed for Parallel class and ParallelOptions class.
using UPUnipenLib.FileFormat;

namespace UPUnipenLib.Data
{
    public class UPFolderNode: IDisposable
    {
        int index;
        /// <summary>
        /// Depth in the tree: 0 for nodes made by the first two constructors, the parent's level
        /// plus one otherwise; it has no setter, so it is fixed at construction.
        /// </summary>
        int level;
        string name;
        /// <summary>
        /// Full directory path; the scan methods enumerate subfolders from it, and child nodes
        /// build their own path from it.
        /// </summary>
        string fullname;

        UPFolderNode parent;
        private List<UPFolderNode> nodes;
        /// <summary>
        /// File nodes of this folder; the scans add only files whose IsDataEmply is false.
        /// </summary>
        List<UPFileNode> files;

        /// <summary>
        /// Starts at the processor count; -1 means no limit for Parallel.ForEach.
        /// </summary>
        int _maxDegreeOfParallelism = Environment.ProcessorCount;
        Stopwatch stopwatch;
        public bool Checked { get; set; }
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                if (index == value)
                    return;
                index = value;
            }
        }
        public int Level
        {
            get
            {
                return level;
            }
        }
        public string Name
        {
            get
            {
                return name;                    
            }
            set
            {
                if (name == value)
                    return;
                name = value;
            }
        }
        public string FullName
        {
            get
            {
                return fullname;                    
            }
            set
            {
                if (fullname == value)
                    return;
                fullname = value;
            }
        }
        public UPFolderNode Parent
        {
            get
            {
                return parent;
            }
            set
            {
                if (parent == value)
                    return;
                parent = value;
            }
        }
        public List<UPFolderNode> Nodes
        {
            get
            {
                return nodes;
            }
            set
            {
                if (nodes == value)
                    return;
                nodes = value;
            }
        }
        public List<UPFileNode> Files
        {
            get
            {
                return files;
            }
            set
            {
                if (files == value)
                    return;
                files = value;
            }
        }
        public int MaxDegreeOfParallelism
        {
            get
            {
                return _maxDegreeOfParallelism;
            }
            set
            {
                if (value == _maxDegreeOfParallelism)
                    return;

                // On an 8-core machine, 4 is kept while 0 or 12 becomes -1, which Parallel.ForEach
                // treats as unlimited. Other negative values pass through unchanged, and
                // ParallelOptions accepts -1 but throws ArgumentOutOfRangeException for anything
                // lower.
                if (value == 0 || value > Environment.ProcessorCount)
                    _maxDegreeOfParallelism = -1;    // For MaxDegreeOfParallelism 
                else
                    _maxDegreeOfParallelism = value;



                // Pushes the value into the options object that every Parallel.ForEach here
                // receives; the recursive helpers run on the node they were first called on, so
                // setting it on the root governs the whole scan.
                ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
            }
        }
        public ParallelOptions ParallelOption { get; private set; }


        ThreadSafeRandom RandomGenerator = new ThreadSafeRandom();
        #region CONSTRUCTION AND DESTRUCTION
        /// <summary>
        /// Root node with empty name and path; FillFolderTree or GetImageData fills both from the
        /// directory.
        /// </summary>
        public UPFolderNode()
        {
            nodes = new List<UPFolderNode>();
            files = new List<UPFileNode>();

            index = 0;
            level = 0;
            name = "";
            fullname = "";

            parent = null;

            stopwatch = new Stopwatch();

            ParallelOption = new ParallelOptions();
            ParallelOption.TaskScheduler = null;
            _maxDegreeOfParallelism = Environment.ProcessorCount;
            ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;

        }

        /// <summary>
        /// Root node (level 0, no parent) with the given name and path; the scan methods overwrite
        /// both with the DirectoryInfo name and full path.
        /// </summary>
        public UPFolderNode(string sName, string sPath)
        {
            nodes = new List<UPFolderNode>();
            files = new List<UPFileNode>();

            index = 0;
            level = 0;
            name = sName;
            fullname= sPath;

            parent = null;

            stopwatch = new Stopwatch();


            ParallelOption = new ParallelOptions();
            ParallelOption.TaskScheduler = null;
            _maxDegreeOfParallelism = Environment.ProcessorCount;
            ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;


        }
        /// <summary>
        /// Child node one level below parentNode, which must not be null. The node is not added to
        /// parentNode.Nodes here; the callers do that after filling it.
        /// </summary>
        public UPFolderNode(string sName, UPFolderNode parentNode)
        {
            nodes = new List<UPFolderNode>();
            files = new List<UPFileNode>();

            index = 0;
           
            level = parentNode.Level+1;
            name = sName;
            parent = parentNode;
            // Joins the parent's path and the name with a backslash, e.g. parent path data\set and
            // name a give data\set\a.
            fullname = string.Format("{0}\\{1}", parent.FullName, name);
            stopwatch = new Stopwatch();

            ParallelOption = new ParallelOptions();
            ParallelOption.TaskScheduler = null;
            _maxDegreeOfParallelism = Environment.ProcessorCount;
            ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
        }
        /// <summary>
        /// Runs only if Dispose was not called, since Dispose suppresses finalization.
        /// </summary>
        ~UPFolderNode()
        {
            nodes.Clear();
            files.Clear();

            Dispose(false);
        }

        /// <summary>
        /// No resources are released in either mode; derived classes may override.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                
            }
        }
        public void Dispose()
        {
            Dispose(true); // Supresses finalization. Performacne improvement.
            GC.SuppressFinalize(this);
        }
        #endregion        


        /// <summary>
        /// Rebuilds this node as the root of the tree for sCurPath. Existing children and files are
        /// dropped first, so a repeated call starts afresh. If the directory is missing nothing
        /// else happens, and any exception, including one raised inside the parallel loop or
        /// rethrown by GetSubDirs, is swallowed by the catch below, leaving whatever part of the
        /// tree was built.
        /// </summary>
        public void FillFolderTree(string sCurPath)
        {
            List<Task> tasks = new List<Task>(6);   // 6 is considered default.
            DirectoryInfo curDir;
            FileInfo[] filesInfo;

            stopwatch.Restart();

            if (nodes != null && nodes.Count > 0)
            {
                nodes.Clear();
            }

            if (files != null && files.Count > 0)
            {
                files.Clear();
            }


            try
            {
                curDir = new DirectoryInfo(sCurPath);

                if (curDir.Exists)
                {
                    name = curDir.Name;
                    // Replaces the given path with the absolute one that child nodes extend.
                    fullname = curDir.FullName;

                    filesInfo = curDir.GetFiles();

                    FileInfo[] curFiles = curDir.GetFiles();

                    // Files are parsed concurrently; their order in files depends on which worker
                    // finishes first, not on the directory listing.
                    Parallel.ForEach(curFiles, ParallelOption, f =>
                    {
                        UPFileNode newFile = new UPFileNode(f.Name, this);
                        // List<T> is not thread-safe, so each add is serialised on this node.
                        lock (this)
                        {
                            if (!newFile.IsDataEmply)
                                files.Add(newFile);
                        }
                    });

                    // Nodes was cleared above, so GetSubDirs takes its first branch and scans
                    // every subfolder recursively.
                    GetSubDirs(this);
                }

            }
            catch (System.Exception)
            {
                ;
            }

        }

        /// <summary>
        /// Same tree build as FillFolderTree, plus image collection: for every kept file it looks
        /// at each UPUnipen in each data layout whose Hierachy equals hierachy, renders it with the
        /// given pen width, size and grayscale flag, and appends the label and bitmap to bmpList.
        /// With bmpList null only the tree is built. With isLetterOrDigit true a sample is kept
        /// only if its label passes the character test below. Exceptions are swallowed as in
        /// FillFolderTree.
        /// </summary>
        public void GetImageData(string sCurPath, string hierachy, List<ImageData> bmpList, Size bmpSize, int penWidth, bool isGrayScale, bool isLetterOrDigit)
        {
            List<Task> tasks = new List<Task>(6);   // 6 is considered default.
            DirectoryInfo curDir;

            stopwatch.Restart();

            if (nodes != null && nodes.Count > 0)
            {
                nodes.Clear();
            }

            if (files != null && files.Count > 0)
            {
                files.Clear();
            }

            try
            {
                curDir = new DirectoryInfo(sCurPath);

                if (curDir.Exists)
                {
                    name = curDir.Name;
                    fullname = curDir.FullName;


                    // This local array hides the files field, so the field is reached as
                    // this.files below.
                    FileInfo[] files = curDir.GetFiles();

                    Parallel.ForEach(files, ParallelOption , (FileInfo f, ParallelLoopState loopstate) =>
                    {
                        UPFileNode newFile = new UPFileNode(f.Name, this);
                        if (!newFile.IsDataEmply)
                        {
                            lock (this)
                            {
                                this.files.Add(newFile);
                            }

                            // Add every images into a bmpList.
                            if(bmpList!=null)
                            {
                                foreach (UPDataLayout dl in newFile.Dataset.Datalayouts)
                                {
                                    foreach (UPUnipen up in dl.UpUnipens)
                                    {
                                        if(up.Hierachy == hierachy)
                                        {
                                            UnipenBitmap ub = new UnipenBitmap(up);

                                            // Bitmap rendering and the add to bmpList both run
                                            // under the lock on this root node, so bitmaps are
                                            // produced one at a time across all workers while file
                                            // parsing and UnipenBitmap construction run in
                                            // parallel; bmpList order can therefore vary between
                                            // runs.
                                            lock (this)
                                            {
                                                if (isLetterOrDigit == true)
                                                {
                                                    // Tests the label's second character (index 1): a
                                                    // letter or digit there keeps the sample, anything
                                                    // else skips it.
                                                    if (Char.IsLetterOrDigit(up.Label.ToCharArray(1, 1)[0]))
                                                    {
                                                        Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);

                                                        if (bmp != null)
                                                        {
                                                            bmpList.Add(new ImageData(up.Label, bmp));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);

                                                    if (bmp != null)
                                                    {
                                                        bmpList.Add(new ImageData(up.Label, bmp));
                                                    }
                                                }
                                            }

                                        }

                                        
                                    }
                                }
                            }

                        }
                    }
                    );

                    // Walks the subfolders with the same filters, appending to the same bmpList.
                    GetImageDataInSubDirectories(this, hierachy, bmpList, bmpSize, penWidth, isGrayScale, isLetterOrDigit);

                }

            }
            catch (System.Exception)
            {
                ;
            }

        }



        /// <summary>
        /// Recursive worker for GetImageData: mirrors GetSubDirs node for node and, for each file
        /// it keeps, collects bitmaps as GetImageData does. It is private and only called on the
        /// root, so this stays the root and every lock below serialises on the same object across
        /// the whole recursion. Exceptions are rethrown to GetImageData, which swallows them.
        /// </summary>
        private void GetImageDataInSubDirectories(UPFolderNode parent, string hierachy, List<ImageData> bmpList, Size bmpSize, int penWidth, bool isGrayScale, bool isLetterOrDigit)
        {
            try
            {
                if (parent.Nodes.Count == 0)
                {
                    // The path set at construction must name an existing folder, or GetDirectories
                    // throws and the whole call unwinds.
                    DirectoryInfo curSubDirInfo = new DirectoryInfo(parent.FullName);
                    DirectoryInfo[] subDirs = curSubDirInfo.GetDirectories();

                    foreach (DirectoryInfo subDir in subDirs)
                    {
                        UPFolderNode newNode = new UPFolderNode(subDir.Name, parent);
                        // Capacity is the count of all files in the folder; files with empty data
                        // are dropped later, so the list can end up shorter.
                        newNode.Files = new List<UPFileNode>(subDir.GetFiles().Count());

                        Parallel.ForEach(subDir.GetFiles(), ParallelOption, (FileInfo f, ParallelLoopState loopstate) =>
                        {
                            UPFileNode newFile = new UPFileNode(f.Name, newNode);
                            if (!newFile.IsDataEmply)
                            {
                                // Locks the root rather than newNode, which still serialises the
                                // adds to newNode.Files.
                                lock (this)
                                {
                                    newNode.Files.Add(newFile);
                                }

                                // Add every images into a bmpList.
                                if (bmpList != null)
                                {
                                    foreach (UPDataLayout dl in newFile.Dataset.Datalayouts)
                                    {
                                        foreach (UPUnipen up in dl.UpUnipens)
                                        {
                                            if (up.Hierachy == hierachy)
                                            {
                                                UnipenBitmap ub = new UnipenBitmap(up);

                                                lock (this)
                                                {
                                                    if (isLetterOrDigit == true)
                                                    {
                                                        if (Char.IsLetterOrDigit(up.Label.ToCharArray(1, 1)[0]))
                                                        {
                                                            Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);

                                                            if (bmp != null)
                                                            {
                                                                bmpList.Add(new ImageData(up.Label, bmp));

                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);

                                                        if (bmp != null)
                                                        {
                                                            bmpList.Add(new ImageData(up.Label, bmp));

                                                           
                                                        }
                                                    }
                                                }

                                            }


                                        }
                                    }
                                }

                            }
                        }
                        );


                        
                        // Go further recursively.
                        GetImageDataInSubDirectories(newNode, hierachy, bmpList, bmpSize, penWidth, isGrayScale, isLetterOrDigit);

                        // Checked after the recursion, so pruning works bottom-up: a folder is
                        // kept only if it or some descendant kept a file. A folder whose files all
                        // have empty data and whose only subfolder is empty is dropped, and it has
                        // added no bitmaps.
                        if (newNode.Nodes.Count > 0 || newNode.Files.Count > 0)
                        {
                            parent.Nodes.Add(newNode);
                        }
                    }
                }
                // This loop fills in direct children that still have no subfolders, for a node that
                // already had children. It does not run right after the block above, whose
                // recursion has already scanned those children's subfolders.
                else foreach (UPFolderNode node in parent.Nodes)
                {
                    // Only children that have no subfolder nodes yet are scanned; children already
                    // holding nodes are left as they are.
                    if (node.Nodes.Count == 0)
                    {
                        DirectoryInfo curSubDirInfo = new DirectoryInfo(node.FullName);
                        DirectoryInfo[] subDirs = curSubDirInfo.GetDirectories();

                        foreach (DirectoryInfo subDir in subDirs)
                        {
                            UPFolderNode newNode = new UPFolderNode(subDir.Name, node);
                            newNode.Files = new List<UPFileNode>(subDir.GetFiles().Count());

                            Parallel.ForEach(subDir.GetFiles(), ParallelOption, (FileInfo f, ParallelLoopState loopstate) =>
                            {
                                UPFileNode newFile = new UPFileNode(f.Name, newNode);
                                if (!newFile.IsDataEmply)
                                {
                                    lock (this)
                                    {
                                        newNode.Files.Add(newFile);
                                    }

                                    // Add every images into a bmpList.
                                    if (bmpList != null)
                                    {
                                        foreach (UPDataLayout dl in newFile.Dataset.Datalayouts)
                                        {
                                            foreach (UPUnipen up in dl.UpUnipens)
                                            {
                                                if (up.Hierachy == hierachy)
                                                {
                                                    UnipenBitmap ub = new UnipenBitmap(up);

                                                    lock (this)
                                                    {
                                                        if (isLetterOrDigit == true)
                                                        {
                                                            // This branch tests the label's first character
                                                            // (index 0).
                                                            if (Char.IsLetterOrDigit(up.Label.ToCharArray(0, 1)[0]))
                                                            {
                                                                Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);

                                                                if (bmp != null)
                                                                {
                                                                    bmpList.Add(new ImageData(up.Label, bmp));

                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);

                                                            if (bmp != null)
                                                            {
                                                                bmpList.Add(new ImageData(up.Label, bmp));


                                                            }
                                                        }
                                                    }

                                                }


                                            }
                                        }
                                    }

                                }
                            }
                            );

                            // Here each new node is attached before its recursion and whatever it
                            // contains, so empty folders are kept in this branch.
                            node.Nodes.Add(newNode);

                            // Go further recursively.
                            GetImageDataInSubDirectories(newNode, hierachy, bmpList, bmpSize, penWidth, isGrayScale, isLetterOrDigit);

                        }
                    }
                }

            }

            catch (System.Exception)
            {
                throw;
            }



        }

        /// <summary>
        /// Recursive worker for FillFolderTree: builds child nodes for the subfolders of parent
        /// depth first, loading each folder's files in parallel. Like GetImageDataInSubDirectories
        /// it runs on the root, whose ParallelOption and lock are used throughout. Exceptions are
        /// rethrown to FillFolderTree.
        /// </summary>
        private void GetSubDirs(UPFolderNode parent)
        {
            try
            {
                if (parent.Nodes.Count == 0)
                {
                    DirectoryInfo curSubDirInfo = new DirectoryInfo(parent.FullName);
                    DirectoryInfo[] subDirs = curSubDirInfo.GetDirectories();
                    foreach (DirectoryInfo subDir in subDirs)
                    {
                        UPFolderNode newNode = new UPFolderNode(subDir.Name, parent);
                        newNode.Files = new List<UPFileNode>(subDir.GetFiles().Count());

                        Parallel.ForEach(subDir.GetFiles(), ParallelOption, (FileInfo f, ParallelLoopState loopstate) =>
                        {
                            UPFileNode newFile = new UPFileNode(f.Name, newNode);
                            lock (this)
                            {
                                if (!newFile.IsDataEmply)
                                {
                                    newNode.Files.Add(newFile);
                                }
                            }
                        }
                        );

                        GetSubDirs(newNode);

                        // Pruned as in GetImageDataInSubDirectories: subtrees with no kept files
                        // are not attached.
                        if (newNode.Nodes.Count > 0 || newNode.Files.Count > 0)
                        {
                            parent.Nodes.Add(newNode);
                        }
                    }
                }

                // Only for a node that already had children: the block above has scanned the
                // subfolders of those it adds.
                else foreach (UPFolderNode node in parent.Nodes)
                {
                    if (node.Nodes.Count == 0)
                    {
                        DirectoryInfo curSubDirInfo = new DirectoryInfo(node.FullName);
                        DirectoryInfo[] subDirs = curSubDirInfo.GetDirectories();

                        foreach (DirectoryInfo subDir in subDirs)
                        {
                            UPFolderNode newNode = new UPFolderNode(subDir.Name, node);
                            newNode.Files = new List<UPFileNode>(subDir.GetFiles().Count());

                            Parallel.ForEach(subDir.GetFiles(), ParallelOption, (FileInfo f, ParallelLoopState loopstate) =>
                            {
                                UPFileNode newFile = new UPFileNode(f.Name, newNode);
                                lock (this)
                                {
                                    if (!newFile.IsDataEmply)
                                    {
                                        newNode.Files.Add(newFile);
                                    }
                                }
                            }
                            );

                            // Attached unconditionally and before the recursive scan, unlike the
                            // pruned first branch.
                            node.Nodes.Add(newNode);

                            // Go further recursively.
                            GetSubDirs(newNode);


                        }

                    }
                }

            }

            catch (System.Exception)
            {
                throw;
            }



        }
    }
}
