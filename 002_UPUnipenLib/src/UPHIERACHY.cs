/*
 * Holds the level names read from a .HIERARCHY block; SetHierachies keeps nrOfHierachies equal to
 * the list's count.
 */
using System.Collections.Generic;

namespace UPUnipenLib
{
    //.HIERARCHY <Hierarchy>
    public class UPHIERACHY
    {
        public int nrOfHierachies;

        public List<string> hieachies;

        public UPHIERACHY()
        {
            nrOfHierachies = 0;
            hieachies = new List<string>();
        }
    }
}
