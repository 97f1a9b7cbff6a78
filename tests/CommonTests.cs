/*
 * Checks that UP_Control holds only its split container, sized to its client area, and that
 * ThreadSafeRandom keeps to its ranges when four workers share one instance.
 */
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using UPUnipenLib.Common;

/// <summary>The split-container control and the thread-safe random generator.</summary>
public class CommonTests
{
    class SplitControl : UP_Control
    {
        /// <summary>
        /// spcMain is reachable only from a subclass, so this one republishes it for the
        /// assertions.
        /// </summary>
        public SplitContainer Split { get { return spcMain; } }
    }

    [Fact]
    public void ControlIsFilledByItsSplitContainer()
    {
        SplitControl control = new SplitControl();

        control.Size = new Size(300, 200);

        Assert.Same(control.Split, Assert.Single(control.Controls.Cast<Control>()));
        Assert.Equal(control.ClientSize, control.Split.Size);
    }

    [Fact]
    public void RandomValuesStayInRangeAcrossThreads()
    {
        ThreadSafeRandom random = new ThreadSafeRandom();
        ConcurrentBag<int> values = new ConcurrentBag<int>();

        Parallel.For(0, 2000, new ParallelOptions { MaxDegreeOfParallelism = 4 }, i => { values.Add(random.Next(10, 20)); values.Add(random.Next(5)); });

        Assert.All(values, v => Assert.InRange(v, 0, 19));
        // 4000 draws must hit every value of both half-open ranges, 0 to 4 and 10 to 19, and
        // nothing else.
        Assert.Equal(Enumerable.Range(0, 5).Concat(Enumerable.Range(10, 10)), values.Distinct().OrderBy(v => v));
    }
}
