/*
 * Registers the drive free-space plugin with the host. It builds options from a loader, creates
 * scanners from those options and supplies two editors. It also requires a login.
 */
using System;
using System.Collections.Generic;
using Sysavik.NetViewer.Plugins.API;

namespace Sysavik.NetViewer.Plugins.DriveFreeSpace
{
    public class DriveFreeSpacePlugin : Plugin
    {
        public override string Name
        {
            get
            {
                return "DriveFreeSpace";
            }
        }

        public override ScannerOptions LoadOptions(IOptionsLoader loader)
        {
            return new DriveFreeSpaceOptions(loader);
        }

        public override Scanner CreateScanner(String address, Login login, Dictionary<string, string> attributes, ScannerOptions options, ScanCompletedCallback callback, object userObject)
        {
            // The cast requires options created by LoadOptions, and the attributes are not passed
            // on.
            return new DriveFreeSpaceScanner(address, login, (DriveFreeSpaceOptions)options, callback, userObject);
        }

        public override IEnumerable<IPluginEditor> GetEditors()
        {
            // The drive-specific editor is yielded before the general one.
            yield return new DriveFreeSpacePluginEditor();
            yield return new GeneralPluginEditor();
        }

        public override bool IsLoginRequired
        {
            get
            {
                return true;
            }
        }
    }
}
