/*
 * One decoded segment: the hierarchy word, the raw delineation text, an optional quality level,
 * the quoted label, and the component entries decoded from the delineation.
 */
using System.Collections.Generic;

namespace UPUnipenLib.FileFormat
{
    public class UPSEGMENT
    {
        private string hierachy;
        private string delineation;
        private string qualityLevel;
        private string label;
        private List<ComponentInfo> componentValues;

        public string Hierachy
        {
            get { return hierachy; }
            set 
            {
                if (hierachy == value) return;
                hierachy = value;
            }
        }

        public string Delineation
        {
            get { return delineation; }
            set
            {
                if (delineation == value) return;
                delineation = value;
            }
        }

        public string QualityLevel
        {
            get { return qualityLevel; }
            set
            {
                if (qualityLevel == value) return;
                qualityLevel = value;
            }
        }

        /// <summary>
        /// SetUPSegment stores the label with its surrounding double quotes.
        /// </summary>
        public string Label
        {
            get { return label; }
            set
            {
                if (label == value) return;
                label = value;
            }
        }

        /// <summary>
        /// Entries are appended in delineation order. startpoint is 0 where no start point was
        /// given, and endpoint is -1 where no end point was given.
        /// </summary>
        public List<ComponentInfo> ComponentValues
        {
            get { return componentValues; }
            set
            {
                if (componentValues == value) return;
                componentValues = value;
            }
        }
      
       /// <summary>
       /// The component list starts empty, so ComponentValues is never null unless a caller assigns
       /// null.
       /// </summary>
       public UPSEGMENT()
       {
            this.componentValues=new List<ComponentInfo>();
       }

       
    }
}
