using System;
using UPDatabase.FileFormat;
/// 
/// Defind the UPFile node in UPFolder Treeview.
/// 
namespace UPDatabase.Data
{
    /// 
    /// The file class.
    /// 每一個檔案中，具有一個重要的結構：UPDataSet。
    /// 這個物件包含所有重要的資料，關於一個UN_檔案的內容。
    /// 
    public class UPFile : IDisposable
    {
        private string safeName;
        private string fullpath;
        private UPFolder parent;
        private UPDataSet dataset;
        private bool isDataEmply;

        //Properity for dataset.
        public UPDataSet Dataset
        {
            get
            {
                return this.dataset;
            }
        }

        /// 
        /// Properity for checking dataset can be read or not.
        /// True means the data is empty.
        /// False means the data is not empty.
        /// 
        public bool IsDataEmply
        {
            get
            {
                // Each read opens and parses the whole file again and overwrites the cached field,
                // so the answer follows the current file content.
                this.isDataEmply = !CheckDataSet(this.fullpath);
                return this.isDataEmply;
            }
        }

        /// 
        /// Properity for filename
        /// 
        public string SafeFileName
        {
            get { return safeName; }
        }

        /// 
        /// Properity for full path name and file name
        /// 
        public string FullPath
        {
            get
            {
                return this.fullpath;
            }
            set
            {
                if (this.fullpath == value) { return; }
                else
                {
                    this.fullpath = value;
                    // Setting the path parses the new file at once to refresh the cached emptiness
                    // flag.
                    this.isDataEmply = !CheckDataSet(this.fullpath);
                }
            }
        }

        /// 
        /// Properity for parent UPFolder
        /// 
        public UPFolder Parent
        {
            get
            {
                return this.parent;
            }
        }


        /// 
        /// Constructor
        /// 
        /// 
        /// 
        public UPFile(string filename, UPFolder parentNode)
        {
            this.parent = parentNode;
            this.safeName = filename;
            // Built with a single backslash from the parent's FullName at construction; later
            // changes to the parent path are not reflected.
            this.fullpath = string.Format("{0}\\{1}", parentNode.FullName, filename);
            this.dataset = new UPDataSet();
        }


        /// <summary >
        // 用檔案路徑檔名完成一個dataset。
        /// </summary>
        public bool FillupDataSet()
        {
            bool result = false;
            string path = this.fullpath;

            // Fills this file's own dataset, which is kept; calling it twice reads the file into
            // the same dataset again.
            if (this.dataset.FillDataSetFromFile(path))//an UPFile didt have subUP"'s
            {
                // True needs a parsed file with at least one layout holding at least one UPUnipen;
                // an empty layout list gives false.
                if (this.dataset.Datalayouts.Count > 0)//at least has one UPFile,that "HasSubUP"
                {
                    foreach (UPDataLayout dl in this.dataset.Datalayouts)
                    {
                        if (dl.UpUnipens.Count > 0)
                        {
                            result = true; //at least has one bitmap can be read
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary >
        /// DataSet can be collected or not.
        /// </summary>
        private bool CheckDataSet(string path)
        {
            bool result = false;
            // Uses a throwaway dataset so checking a file leaves Dataset untouched.
            UPDataSet testFileDataSet = new UPDataSet();

            if (testFileDataSet.FillDataSetFromFile(path))//an UPFile didt have subUP"'s
            {
                if (testFileDataSet.Datalayouts.Count > 0)//at least has one UPFile,that "HasSubUP"
                {
                    foreach (UPDataLayout dl in testFileDataSet.Datalayouts)
                    {
                        if (dl.UpUnipens.Count > 0)
                        {
                            result = true; //at least has one bitmap can be read
                            break;
                        }
                    }
                }
            }
            testFileDataSet = null;
            return result;

        }

        /// <summary >
        /// 清除資料
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free any other managed objects here.
            }

        }

        /// 
        /// 實作IDispose介面函式
        /// 由使用者釋放不再使用的資源
        /// 
        /// Dispose函式。由使用者呼叫，告訴使用者要已釋放資源。
        public void Dispose()
        {
            Dispose(true);
            //釋放函式指示垃圾回收器不要執行這個物件的終結器
            GC.SuppressFinalize(this);
        }

    }
}
