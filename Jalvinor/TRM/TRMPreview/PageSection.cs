/*
 * Describes one report section by a list of section tags, so one section can carry several, such
 * as Result with SingleMode and AZ. IsCover reads that list to tell cover, summary and closing
 * sections from result sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvinor.TRM.TRMPreview
{
    public class PageSection
    {
        /// <summary>
        /// Backing field for the <see cref="SectionType"/> property.
        /// </summary>
        List<SectionTypes> eType = new List<SectionTypes>();

        public PageSection()
        {
        }

        /// <summary>
        /// The type of section this is.
        /// </summary>
        public List<SectionTypes> SectionType
        {
            get{ return eType;}
            // Stores the caller's list itself, so later changes to it show here; a null list makes
            // IsCover throw.
            set{ eType = value; }
        }

        /// <summary>
        /// True if this represents any of the cover page sections, false otherwise.
        /// </summary>
        public bool IsCover
        {
            get
            {
                // Any one cover-type tag is enough, so [Result, JobSummary] gives true; an empty
                // list gives false.
                return eType.Contains(SectionTypes.CoverPage) ||
                       eType.Contains(SectionTypes.JobSummary) ||
                       eType.Contains(SectionTypes.RouteSummary) ||
                       eType.Contains(SectionTypes.CableSummary) ||
                       eType.Contains(SectionTypes.FiberSummary) ||
                       eType.Contains(SectionTypes.ClosingPage);
            }
        }

        /// <summary>
        /// The various section types.
        /// </summary>
        public enum SectionTypes
        {
            CoverPage,
            JobSummary,
            RouteSummary,
            CableSummary,
            FiberSummary,
            Result ,
            SingleMode,
            MultiMode,
            AZ,
            ZA,
            ClosingPage,
        }

    }
}
