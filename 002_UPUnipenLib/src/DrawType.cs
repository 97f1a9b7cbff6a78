namespace UPUnipenLib
{
    /// <summary>
    /// Selects curve or pie drawing.
    /// </summary>
    public enum DrawType
    {   /// <summary>
        /// 曲线
        /// </summary>
        Line,
        /// <summary>
        /// 饼
        /// </summary>
        Pie
    }
}
