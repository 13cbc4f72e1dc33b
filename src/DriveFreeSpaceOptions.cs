/*
 * Holds the drive free-space scanner settings: a drive list that is loaded from and saved to the
 * options store, plus a default unit and a default operation.
 */
using System;
using Sysavik.NetViewer.Plugins.API;

namespace Sysavik.NetViewer.Plugins.DriveFreeSpace
{
    public class DriveFreeSpaceOptions : ScannerOptions
    {
        /// <summary>
        /// Free-form text from which the scanner keeps the letters a to z; an empty value means all
        /// local volumes.
        /// </summary>
        public string Drives;

        public DriveFreeSpaceOptions(IOptionsLoader loader)
            : base(loader)
        {
            Drives = loader.GetStringDef("Drives", "");
        }

        public override void Save(IOptionsWriter writer)
        {
            base.Save(writer);

            // An empty list is not written, so reloading falls back to the empty default.
            if (!String.IsNullOrEmpty(Drives))
            {
                writer.SetString("Drives", Drives);
            }
        }

        protected override MeasurementUnit DefaultUnit
        {
            get
            {
                return MeasurementUnit.mbyte;
            }
        }

        protected override ScannerOperation DefaultOperation
        {
            get
            {
                return ScannerOperation.Min;
            }
        }
    }
}
