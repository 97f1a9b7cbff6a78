/*
 * Names two drawing styles, line and pie, with fixed numeric values.
 */
namespace UPDatabase
{
    public enum DrawType
    {
        Line = 0,
        Pie = 1,
    }
}
