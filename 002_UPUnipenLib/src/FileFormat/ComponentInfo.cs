namespace UPUnipenLib.FileFormat
{
    /// <summary>
    /// 一笔划数据，对应一个Componet
    /// </summary>
    public struct ComponentInfo
    {
        /// <summary>
        /// ID为文件中的顺序数
        /// </summary>
        public int ComponentID;//1,2,3,.. 
        /// <summary>
        /// 线段起始点
        /// </summary>
        public int startpoint;
        /// <summary>
        /// 线段终点
        /// </summary>
        public int endpoint;
    }
}
