/*
 * Provides the settings panel for drive selection and measurement unit. Init copies the options
 * into the checkbox, the text box and the unit combo box, and Apply writes them back. Whenever the
 * checkbox changes, UpdateState enables or disables the text box to match.
 */
using System;
using System.Windows.Controls;
using Sysavik.NetViewer.Plugins.API;

namespace Sysavik.NetViewer.Plugins.DriveFreeSpace
{
    /// <summary>
    /// Interaction logic for DriveFreeSpacePluginEditor.xaml
    /// </summary>
    public partial class DriveFreeSpacePluginEditor : UserControl, IPluginEditor
    {
        public DriveFreeSpacePluginEditor()
        {
            InitializeComponent();
        }

        public void Init(ScannerOptions options)
        {
            // The handlers are detached while the checkbox is set from the options, so loading
            // does not move focus to the text box. They are attached again afterwards.
            cbDrives.Checked -= cbDrives_CheckedChanged;
            cbDrives.Unchecked -= cbDrives_CheckedChanged;

            DriveFreeSpaceOptions o = (DriveFreeSpaceOptions)options;

            cbDrives.IsChecked = !String.IsNullOrEmpty(o.Drives);
            if (!String.IsNullOrEmpty(o.Drives))
            {
                // The text box keeps its current text when the options hold no drives.
                edDrives.Text = o.Drives;
            }
            UpdateState();

            cbDrives.Checked += cbDrives_CheckedChanged;
            cbDrives.Unchecked += cbDrives_CheckedChanged;

            Unit = options.Unit;
        }

        public void Apply(ScannerOptions options)
        {
            DriveFreeSpaceOptions o = (DriveFreeSpaceOptions)options;

            if (cbDrives.IsChecked.GetValueOrDefault())
            {
                o.Drives = edDrives.Text;
            }
            else
            {
                // Unchecking clears the list, whatever text remains in the text box.
                o.Drives = "";
            }
            options.Unit = Unit;
        }

        private void UpdateState()
        {
            edDrives.IsEnabled = cbDrives.IsChecked.GetValueOrDefault();
        }

        private void cbDrives_CheckedChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateState();
            if (edDrives.IsEnabled)
            {
                edDrives.Focus();
            }
        }

        /// <summary>
        /// Combo index 0 means megabytes and any other index means percent. The setter maps every
        /// unit other than percent to index 0.
        /// </summary>
        public MeasurementUnit Unit
        {
            get
            {
                if (edDriveFreeSpaceMeasure.SelectedIndex == 0)
                {
                    return MeasurementUnit.mbyte;
                }
                return MeasurementUnit.percent;
            }
            set
            {
                edDriveFreeSpaceMeasure.SelectedIndex = value == MeasurementUnit.percent ? 1 : 0;
            }
        }
    }
}
