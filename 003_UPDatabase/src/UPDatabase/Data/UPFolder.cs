/*
 * Builds an in-memory tree that mirrors a directory, keeping only files that parse into a data set
 * with at least one pen sample, and separately walks a directory to render matching samples into
 * bitmaps. FillFolderTree resets the node, takes its name and path from disk and tests its files
 * in parallel. GetSubDirs then recurses depth first, creating children whose paths derive from the
 * parent's FullName. GetImageData walks the disk the same way without keeping the tree and appends
 * ImageData to a caller's list. The recursion always runs on the instance that started it, so that
 * instance's IsDataStop flag, ParallelOption and lock govern every level.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Drawing;
using System.IO;
using UPDatabase.FileFormat;
using UPUnipenLib;
using UPUnipen = UPUnipenLib.FileFormat.UPUnipen;

/// 
/// Put the UPFolders in a list to form A folder-tree.
/// 
namespace UPDatabase.Data
{
    /// 
    /// The basic node of a UPDataset.
    /// 
    public class UPFolder : IDisposable
    {
        private int index = 0;
        /// <summary>
        /// Depth in the tree: 0 for a node built by the first two constructors, the parent's level
        /// plus one otherwise, so a grandchild of a root has level 2. Only the constructors set it.
        /// </summary>
        private int level = 0;
        private string safeName;
        /// <summary>
        /// Child folders and UPFile instances build their own paths by appending a backslash and
        /// their name to this value, so it must hold the folder's real path before any children or
        /// files are created.
        /// </summary>
        private string fullname;
        private UPFolder parent = null;

        //List file list in all subfolders
        private List<UPFolder> kidFolders;
        /// <summary>
        /// Holds only files whose data test succeeded; writes from the parallel loops go through
        /// lock(this) on the instance running the walk.
        /// </summary>
        private List<UPFile> files;

        /// <summary>
        /// Starts at the processor count and is copied into parallelOption by every constructor;
        /// the MaxDegreeOfParallelism setter keeps the two in step.
        /// </summary>
        private int _maxDegreeOfParallelism = Environment.ProcessorCount; //defalut value is setted

        //UPFolder elapsed time record
        private System.Diagnostics.Stopwatch stopwatch;

        //Data analyzeis stop flag
        private bool isChked;
        /// <summary>
        /// Stop flag tested by the scanning loops before each file or subfolder. Only the value on
        /// the instance that started the walk is read, because the recursive calls stay on that
        /// instance.
        /// </summary>
        private bool isDataStop;

        //Thread counter setting
        ParallelOptions parallelOption;
        private ThreadSafeRandom RandomGenerator = new ThreadSafeRandom();

        /// 
        /// Check net structure chekced or not.
        /// 
        public bool Checked
        {
            get { return this.isChked; }
            set { this.isChked = value; }
        }

        /// 
        /// Check Analyze running status or not.
        /// 
        public bool IsDataStop
        {
            get { return this.isDataStop; }
            set { this.isDataStop = value; }
        }

        //Properity for index
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                if (this.index == value)
                    return;
                else
                {
                    this.index = value;
                }
            }
        }

        //Properity for tree-level
        public int Level
        {
            get
            {
                return this.level;
            }
        }

        //Properity for safename
        public string SafeName
        {
            get
            {
                return this.safeName;
            }
            set
            {
                if (this.safeName == value) return;
                else
                {
                    this.safeName = value;
                }
            }
        }

        //Properity for full path
        public string FullName
        {
            get
            {
                return this.fullname;
            }
            set
            {
                if (fullname == value)
                    return;
                else
                {
                    this.fullname = value;
                }
            }
        }

        //Properity for parent UPFolder
        public UPFolder Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                if (this.parent == value)
                    return;
                else
                {
                    this.parent = value;
                }
            }
        }

        //Properity for sub-UPFolder list
        public List<UPFolder> KidFolders
        {
            get
            {
                return this.kidFolders;
            }
            set
            {
                if (this.kidFolders == value) return;
                else
                {
                    this.kidFolders = value;
                }
            }
        }

        //Properity for included file list
        public List<UPFile> Files
        {
            get
            {
                return this.files;
            }
            set
            {
                if (this.files == value) return;
                else
                {
                    this.files = value;
                }
            }
        }

        //Properity for Maxumum paraller
        public int MaxDegreeOfParallelism
        {
            get
            {
                return _maxDegreeOfParallelism;
            }
            set
            {
                if (value == _maxDegreeOfParallelism) return;
                // A value of 0, or a count above the processor count, becomes -1, which
                // ParallelOptions treats as no limit. For example, on an 8-core machine 4 stays 4,
                // while 12 and 0 both become -1.
                if (value == 0 || value > Environment.ProcessorCount)
                    _maxDegreeOfParallelism = -1; //system auto control
                else
                    _maxDegreeOfParallelism = value;
                // This is the same options object passed to every Parallel.ForEach in this class,
                // so the new limit applies to the next scan started from this instance.
                ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
            }
        }

        //Properity for paraller operation
        public ParallelOptions ParallelOption
        {
            get
            {
                return this.parallelOption;
            }
            // Only the constructors assign the options, so callers change parallelism through
            // MaxDegreeOfParallelism rather than by replacing the object.
            private set
            {
                this.parallelOption = value;
            }
        }


        //default constructor
        public UPFolder()
        {
            // The lists start empty rather than null, so the Count checks and Add calls in the
            // scanning methods work on a fresh node.
            this.kidFolders = new List<UPFolder>();
            this.files = new List<UPFile>();
            this.index = 0;
            this.level = 0;
            this.safeName = "";
            this.fullname = "";
            this.parent = null;
            this.stopwatch = new System.Diagnostics.Stopwatch();
            this.ParallelOption = new ParallelOptions();
            // A null scheduler makes Parallel.ForEach use the default task scheduler.
            this.ParallelOption.TaskScheduler = null;
            _maxDegreeOfParallelism = Environment.ProcessorCount;
            this.ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
            // Only this constructor sets the stop flag. A folder made this way skips every file
            // and subfolder in FillFolderTree and GetImageData until a caller sets IsDataStop to
            // false; the other constructors leave it false.
            this.IsDataStop = true;
        }

        //contructor with filename and path
        public UPFolder(string sName, string sPath)
        {
            this.kidFolders = new List<UPFolder>();
            this.files = new List<UPFile>();
            this.index = 0;
            this.level = 0;
            this.safeName = sName;
            // There is no parent here, so the path is taken as given and the level stays 0.
            // FillFolderTree later overwrites both names from the DirectoryInfo it opens.
            this.fullname=sPath;
            this.parent = null;
            this.stopwatch = new System.Diagnostics.Stopwatch();
            this.ParallelOption = new ParallelOptions();
            this.ParallelOption.TaskScheduler = null;
            _maxDegreeOfParallelism = Environment.ProcessorCount;
            this.ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;

        }

        //constructor with name and parentUPFolder
        public UPFolder(string sName, UPFolder parentNode)
        {
            this.kidFolders = new List<UPFolder>();
            this.files = new List<UPFile>();
            this.index = 0;
            // Level and path come from the parent. For example, a parent with level 1 and FullName
            // root\a plus sName b gives level 2 and root\a\b. parentNode must not be null.
            this.level = parentNode.Level + 1;
            this.safeName = sName;
            this.parent = parentNode;
            this.fullname = string.Format("{0}\\{1}", parent.FullName, safeName);
            this.stopwatch = new System.Diagnostics.Stopwatch();
            this.ParallelOption = new ParallelOptions();
            this.ParallelOption.TaskScheduler = null;
            _maxDegreeOfParallelism = Environment.ProcessorCount;
            this.ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
        }


        /// 
        /// UPFolder解構函數。
        /// 由系統呼叫GC進行記憶體管理。
        /// 
        ~UPFolder()
        {
            // The finalizer empties the lists itself, since Dispose(false) does nothing for
            // managed objects.
            this.kidFolders.Clear();
            this.files.Clear();
            Dispose(false);
        }

        /// 
        /// 實作IDispose介面函式。
        /// 清理自已的資料庫列表。
        /// 
        /// 
        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose clears and nulls the lists; after that, Files and
            // KidFolders return null.
            if (disposing)
            {
                // Free any other managed objects here.
                if (this.kidFolders != null)
                {
                    this.kidFolders.Clear();
                    this.kidFolders = null;
                }
                if (this.files != null)
                {
                    this.files.Clear();
                    this.files = null;
                }
            }
        }

        /// 
        /// 實作IDispose介面函式。
        /// 由呼叫者使用，系統設計環境由程式碼直接呼叫此函式。
        /// 
        public void Dispose()
        {
            Dispose(true);
            // The lists are already released at this point, so finalization is suppressed to skip
            // the finalizer's second clearing.
            GC.SuppressFinalize(this);
        }

        /// <summary >
        /// 在一底下設一folder，將子folder及內容檔案填入之。
        /// </summary>
        public void FillFolderTree(string sCurPath)
        {
         
            stopwatch.Restart();

            // Existing children and files are dropped first, so a refill starts from an empty
            // node. This also makes GetSubDirs take its first branch, which rescans every
            // subfolder from disk.
            if (kidFolders != null && kidFolders.Count > 0)
            {
                kidFolders.Clear();
            }
            if (files != null && files.Count > 0)
            {
                files.Clear();
            }

            // Any failure is swallowed here, leaving the tree partly built. This includes
            // exceptions rethrown from any depth of GetSubDirs and the AggregateException from the
            // parallel loop.
            try
            {
                DirectoryInfo directory = new DirectoryInfo(sCurPath);
                if (directory.Exists)
                {
                    // The name and path are replaced from disk before the loop, because each
                    // UPFile below builds its path from this node's FullName.
                    this.safeName = directory.Name;
                    this.fullname = directory.FullName;

                    FileInfo[] fileinfos = directory.GetFiles();
                    // Files are tested concurrently under ParallelOption, so their order in files
                    // follows completion order, not the directory listing.
                    Parallel.ForEach(
                        fileinfos, ParallelOption,
                        (f, loopstate) =>
                        {
                            if (this.IsDataStop)
                            {
                                // Stop keeps further iterations from starting, but the current
                                // iteration still goes on to test, and possibly add, its file.
                                loopstate.Stop();
                            }
                            UPFile tmpFile = new UPFile(f.Name, this);
                            // Each read of IsDataEmply parses the whole file into a throw-away
                            // UPDataSet. The file is kept when at least one layout holds at least
                            // one UPUnipen.
                            if (tmpFile.IsDataEmply == false)
                            {
                                // List<T> does not support concurrent Add, so the lock serializes
                                // insertions from the worker threads.
                                lock (this)
                                {
                                    this.files.Add(tmpFile);
                                }
                            }
                        });
                    // Called only after this node's files are in place; with kidFolders just
                    // cleared, it scans every subfolder from disk.
                    GetSubDirs(this);
                }
            }
            catch (Exception)
            {
            }

            return;
        }


        /// <summary >
        /// 只取得特定字母或數目之字檔。
        /// </summary>
        public void GetImageData(string sCurPath, string hierachy, List<ImageData> bmpList, Size bmpSize, int penWidth, bool isGrayScale, bool isLetterOrDigit)
        {
            DirectoryInfo directory;
            FileInfo fileInfo;
            UPFile tmpFile;
            // The node's tree is cleared but not rebuilt by this method. Parsed files are never
            // added to files, and the nodes made during the walk are never attached.
            if (kidFolders != null && kidFolders.Count > 0)
            {
                kidFolders.Clear();
            }
            if (files != null && files.Count > 0)
            {
                files.Clear();
            }
            try
            {
                //Proccess current directory first
                directory = new DirectoryInfo(sCurPath);
                if (directory.Exists)
                {
                    this.safeName = directory.Name;
                    this.fullname = directory.FullName;

                    FileInfo[] fileinfos = directory.GetFiles();
                    // Files in this folder are handled one at a time; parallelism is applied
                    // instead to each file's layouts.
                    for (int i = 0; i < fileinfos.Length; i++)
                    {
                        fileInfo = fileinfos[i];
                        if (this.IsDataStop)
                        {
                            break;
                        }

                        tmpFile = new UPFile(fileInfo.Name, this);
                        // FillupDataSet parses into the file's own Dataset and returns true only
                        // when some layout has at least one UPUnipen; other files are skipped.
                        if (tmpFile.FillupDataSet() == true)
                        {
                            // With a null bmpList the files are still parsed, but nothing is
                            // rendered.
                            if (bmpList != null)
                            {
                                // One file's layouts are processed concurrently, so the order of
                                // entries in bmpList across layouts is not fixed.
                                Parallel.ForEach(tmpFile.Dataset.Datalayouts, ParallelOption, (dl) =>
                                {
                                    foreach (UPUnipen up in dl.UpUnipens)
                                    {
                                        // Only samples whose Hierachy equals the argument exactly,
                                        // by ordinal and case-sensitive comparison, are rendered.
                                        if (up.Hierachy == hierachy)
                                        {
                                            var ub = new UnipenBitmap(up);
                                            // The lock covers rendering as well as Add, so bitmaps
                                            // are drawn one at a time. Only UnipenBitmap
                                            // construction and the filtering run in parallel.
                                            lock (this)
                                            {
                                                if (isLetterOrDigit)
                                                {
                                                    // This tests the character at index 1 of Label. A
                                                    // label shorter than two characters throws
                                                    // ArgumentOutOfRangeException, which reaches the
                                                    // catch below wrapped in an AggregateException and
                                                    // ends the call.
                                                    if (Char.IsLetterOrDigit(up.Label.ToCharArray(1, 1)[0]) == true)
                                                    {
                                                        System.Drawing.Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);
                                                        // A null bitmap from GetBitmap is skipped, so
                                                        // bmpList can end up with fewer entries than there
                                                        // are matching samples.
                                                        if (bmp != null)
                                                        {
                                                            bmpList.Add(new ImageData(up.Label, bmp));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    System.Drawing.Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);
                                                    if (bmp != null)
                                                    {
                                                        bmpList.Add(new ImageData(up.Label, bmp));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                });
                            }
                        }
                    }
                    //in folderlevel nonparallel recursively, 
                    //GetImageDataInSubDirectories.
                    GetImageDataInSubDirectories(this, hierachy, bmpList, bmpSize, penWidth, isGrayScale, isLetterOrDigit);
                }
            }
            catch (Exception)
            {
            }

            return;
        }

        /// <summary >
        /// Get bitmap data in selected subfolder trees.
        /// </summary>
        private void GetImageDataInSubDirectories(UPFolder parent, string hierachy, List<ImageData> bmpList, Size bmpSize, int penWidth, bool isGrayScale, bool isLetterOrDigit)
        {
            DirectoryInfo directory;
            UPFolder childNode;
            FileInfo fileinfo;
            UPFile tmpFile;
            try
            {
                //Prepare the process current folder, get current folder infomation.
                if (parent.KidFolders.Count == 0)
                {
                    //Parent folder traversal test file and append to filelist
                    directory = new DirectoryInfo(parent.FullName);
                    // This branch runs whenever parent has no children, which holds for every node
                    // this method creates, because childNode is never added to any KidFolders
                    // list.
                    DirectoryInfo[] subDirectories = directory.GetDirectories();

                    foreach (DirectoryInfo subDirectory in subDirectories)
                    {
                        // The flag is checked before each subfolder and each file, so a stop
                        // request ends the walk between files; a file already being parsed still
                        // finishes.
                        if (this.IsDataStop)
                        {
                            break;
                        }
                        FileInfo[] fileinfos = subDirectory.GetFiles();

                        // childNode exists only to give each UPFile its path and to carry the
                        // recursion one level down; it is not kept.
                        childNode = new UPFolder(subDirectory.Name, parent);
                        // The list is sized to the file count but stays empty, because matching
                        // files here feed bmpList only.
                        childNode.Files = new List<UPFile>(subDirectory.GetFiles().Count());

                        for (int i = 0; i < fileinfos.Length; i++)
                        {
                            fileinfo = fileinfos[i];
                            if (this.IsDataStop)
                            {
                                break;
                            }

                            //適當地加入每一個set name到當前資料夾包含檔名之列表.(network exception?)
                            tmpFile = new UPFile(fileinfo.Name, childNode);
                            if (tmpFile.FillupDataSet() == true)
                            {
                                if (bmpList != null)
                                {
                                    Parallel.ForEach(tmpFile.Dataset.Datalayouts, ParallelOption, (dl) =>
                                    {
                                        foreach (UPUnipen up in dl.UpUnipens)
                                        {
                                            if (up.Hierachy == hierachy)
                                            {
                                                var ub = new UnipenBitmap(up);
                                                lock (this)
                                                {
                                                    if (isLetterOrDigit)
                                                    {
                                                        // This filter also reads the character at index 1 of
                                                        // Label.
                                                        if (Char.IsLetterOrDigit(up.Label.ToCharArray(1, 1)[0]) == true)
                                                        {
                                                            System.Drawing.Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);
                                                            if (bmp != null)
                                                            {
                                                                bmpList.Add(new ImageData(up.Label, bmp));
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        System.Drawing.Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);
                                                        if (bmp != null)
                                                        {
                                                            bmpList.Add(new ImageData(up.Label, bmp));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    });
                                }
                            }
                        }
                        // Depth first: this subfolder's whole subtree is finished before the next
                        // sibling is read.
                        GetImageDataInSubDirectories(childNode, hierachy, bmpList, bmpSize, penWidth, isGrayScale, isLetterOrDigit);
                    }
                }

                //Process the alreagy existed subfolders
                foreach (UPFolder child in parent.KidFolders)
                {
                    // This loop walks the children already attached to parent and scans one level
                    // under each child that has none of its own.
                    if (this.IsDataStop)
                    {
                        break;
                    }

                    //對簡易目錄下如果有子目錄，只有當前目錄存在
                    if (child.KidFolders.Count == 0)
                    {
                        //針對當前子目錄下的檔案做處理
                        directory = new DirectoryInfo(child.FullName);
                        DirectoryInfo[] subDirectories = directory.GetDirectories();
                        foreach (DirectoryInfo subDirectory in subDirectories)
                        {
                            FileInfo[] fileinfos = subDirectory.GetFiles();
                            // The new node gets child as its parent, so its FullName is the folder
                            // it was read from.
                            childNode = new UPFolder(subDirectory.Name, child);
                            childNode.Files = new List<UPFile>(subDirectory.GetFiles().Count());

                            for (int i = 0; i < fileinfos.Length; i++)
                            {
                                fileinfo = fileinfos[i];
                                if (this.IsDataStop)
                                {
                                    break;
                                }

                                tmpFile = new UPFile(fileinfo.Name, childNode);
                                if (tmpFile.FillupDataSet() == true)
                                {
                                    if (bmpList != null)
                                    {
                                        // Layouts are walked sequentially in this branch, so
                                        // bitmaps are appended in file, layout and sample order.
                                        foreach (UPDataLayout dl in tmpFile.Dataset.Datalayouts)
                                        {
                                            foreach (UPUnipen up in dl.UpUnipens)
                                            {
                                                if (up.Hierachy == hierachy)
                                                {
                                                    var ub = new UnipenBitmap(up);
                                                    lock (this)
                                                    {
                                                        if (isLetterOrDigit)
                                                        {
                                                            // Here the first character of Label, at index 0, is
                                                            // tested; an empty label throws.
                                                            if (Char.IsLetterOrDigit(up.Label.ToCharArray(0, 1)[0]) == true)
                                                            {
                                                                System.Drawing.Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);
                                                                if (bmp != null)
                                                                {
                                                                    bmpList.Add(new ImageData(up.Label, bmp));
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            System.Drawing.Bitmap bmp = ub.GetBitmap(penWidth, bmpSize, isGrayScale);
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
                            // The recursion starts from a node with no children, so it always
                            // enters the disk-reading branch above.
                            GetImageDataInSubDirectories(childNode, hierachy, bmpList, bmpSize, penWidth, isGrayScale, isLetterOrDigit);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so a failure anywhere in the recursion
                // unwinds to GetImageData. Its empty catch ends the whole walk, and the images
                // gathered so far stay in bmpList.
                throw;
            }

            return;
        }

        /// <summary >
        /// Get corresponding folder tree in specific folder.
        /// </summary>
        private void GetSubDirs(UPFolder parent)
        {
            try
            {
                //Prepare the process current folder, get current folder infomation.
                if (parent.KidFolders.Count == 0)
                {
                    //Parent folder traversal test file and append to filelist
                    DirectoryInfo directory = new DirectoryInfo(parent.FullName);
                    // This reads the directory at parent.FullName, which FillFolderTree or the
                    // child constructor has already set.
                    DirectoryInfo[] subDirectories = directory.GetDirectories();

                    foreach (DirectoryInfo subDirectory in subDirectories)
                    {
                        UPFolder newNode;

                        // The flag is checked once per subfolder in this branch, and again per
                        // file inside the parallel loop.
                        if (this.IsDataStop)
                        {
                            break;
                        }

                        FileInfo[] fileinfos = subDirectory.GetFiles();

                        // The node gets parent as its parent, so its level and FullName follow
                        // from it, but it is attached only after its whole subtree has been
                        // scanned.
                        newNode = new UPFolder(subDirectory.Name, parent);
                        // Only the capacity is preset here; files are added by the parallel loop
                        // after their data test passes.
                        newNode.Files = new List<UPFile>(fileinfos.Count());


                        //通過讀取子檔名稱，創造結點檔名列表加入，
                        //因讀取檔頭可能會有任何錯誤，故在每一循環裡讀取再加入至列表。
                        //因加入檔名使用lock處理，各個小影像本來就不應該順序正確，
                        //所以不特別處理多執行序或單一執行序之執行結果關連。
                        Parallel.ForEach(
                            fileinfos, ParallelOption,
                            (f, loopstate) =>
                            {
                                if (this.IsDataStop)
                                {
                                    loopstate.Stop();
                                }

                                UPFile tmpFile = new UPFile(f.Name, newNode);
                                if (tmpFile.IsDataEmply == false)
                                {
                                    // The lock is taken on the instance running the walk, not on
                                    // newNode, so insertions into every node's list at all levels
                                    // share one lock.
                                    lock (this)
                                    {
                                        newNode.Files.Add(tmpFile);
                                    }
                                }

                            });

                        //in this level recursively
                        GetSubDirs(newNode);

                        // Subfolders that keep no files and no children are dropped, so an empty
                        // branch of any depth disappears. For example, a folder whose only
                        // subfolder holds unparsable files is not attached.
                        if (newNode.KidFolders.Count > 0 || newNode.Files.Count > 0)
                        {
                            parent.KidFolders.Add(newNode);
                        }
                    }
                }

                //對於已經有資料之父空間，再沿用原KidFolders過程：
                // (only for a parent that already had children: the block above has scanned the
                // subfolders of those it adds, so they are not scanned and attached again)
                else foreach (UPFolder child in parent.KidFolders)
                {
                    //只有已完成解析之子目錄沒有任何子目錄下的，才進入
                    if (child.KidFolders.Count == 0)
                    {
                        //目錄已有的話，只是要沿續掃描其下的子目錄
                        DirectoryInfo directory = new DirectoryInfo(child.FullName);
                        // In this branch, subfolders are read from disk under each existing child
                        // that has no children yet.
                        DirectoryInfo[] subDirectories = directory.GetDirectories();

                        foreach (DirectoryInfo subDirectory in subDirectories)
                        {
                            UPFolder newNode;

                            FileInfo[] fileinfos = subDirectory.GetFiles();
                            newNode = new UPFolder(subDirectory.Name, child);
                            newNode.Files = new List<UPFile>(fileinfos.Count());

                            //通過讀取子檔名稱，創造結點檔名列表加入，
                            //因讀取檔頭可能會有任何錯誤，故在每一循環裡讀取再加入至列表。
                            //因加入檔名使用lock處理，各個小影像本來就不應該順序正確，
                            //所以不特別處理多執行序或單一執行序之執行結果關連。
                            Parallel.ForEach(
                                fileinfos, ParallelOption,
                                (f, loopstate) =>
                                {
                                    // This loop has no stop check, so every file of the subfolder
                                    // is tested.
                                    UPFile tmpFile = new UPFile(f.Name, newNode);
                                    if (tmpFile.IsDataEmply == false)
                                    {
                                        lock (this)
                                        {
                                            newNode.Files.Add(tmpFile);
                                        }
                                    }
                                });
                            // Unlike the first branch, the node is attached before its subtree is
                            // scanned, and it is kept even when it ends up empty.
                            child.KidFolders.Add(newNode);
                            //in this level recursively
                            GetSubDirs(newNode);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged; FillFolderTree's catch is where failures
                // from any depth end up.
                throw;
            }

            return;
        }
    }
}
