using System.Collections.Generic;

namespace UPUnipenLib
{
    //.COORD  Must be the FIRST Non-Comment
    public class UPCOORD
    {
        //x | y | z | b | p | t | rho | theta | phi
        public int NrOfCoords;
        public List<string> Coords;


        /// <summary>
        /// A has_ flag is 1 when that channel is listed in .COORD and -1 otherwise.
        /// </summary>
        public int cur_level;
        public int has_z;
        public int has_p;
        public int has_t;
        public int has_b;
        public int has_rho;
        public int has_theta;
        public int has_phi;

        public UPCOORD()
        {
            NrOfCoords = 0;
            Coords = new List<string>();
            cur_level = 0;
            has_b = -1;
            has_p = -1;
            has_phi = -1;
            has_rho = -1;
            has_t = -1;
            has_theta = -1;
            has_z = -1;
        }

    }
}
