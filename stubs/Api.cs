// Stand-in for the host program's plug-in API: only the members that the plug-in calls.
using System;
using System.Collections.Generic;

namespace Sysavik.NetViewer.Plugins.API
{
    public enum MeasurementUnit
    {
        mbyte,
        percent
    }

    public enum ScannerOperation
    {
        Min
    }

    /// <summary>
    /// Implemented by the host's option store.
    /// </summary>
    public interface IOptionsLoader
    {
        string GetStringDef(string name, string def);
    }

    /// <summary>
    /// Implemented by the host's option store.
    /// </summary>
    public interface IOptionsWriter
    {
        void SetString(string name, string value);
    }

    public class Login
    {
        public string UserName;
        public string Password;
    }

    /// <summary>
    /// Called once when a scan is done; on failure, details holds the reason.
    /// </summary>
    public delegate void ScanCompletedCallback(bool success, long value, string details, object userObject);

    public abstract class Scanner
    {
        public abstract void Start();
    }

    public abstract class ScannerOptions
    {
        public MeasurementUnit Unit;
        public ScannerOperation Operation;

        protected ScannerOptions(IOptionsLoader loader)
        {
            Unit = Enum.Parse<MeasurementUnit>(loader.GetStringDef("Unit", DefaultUnit.ToString()));
            Operation = Enum.Parse<ScannerOperation>(loader.GetStringDef("Operation", DefaultOperation.ToString()));
        }

        public virtual void Save(IOptionsWriter writer)
        {
            writer.SetString("Unit", Unit.ToString());
            writer.SetString("Operation", Operation.ToString());
        }

        protected abstract MeasurementUnit DefaultUnit { get; }

        protected abstract ScannerOperation DefaultOperation { get; }
    }

    public interface IPluginEditor
    {
        void Init(ScannerOptions options);
        void Apply(ScannerOptions options);
    }

    /// <summary>
    /// The host's own editor of the shared options; this stand-in changes nothing.
    /// </summary>
    public class GeneralPluginEditor : IPluginEditor
    {
        public void Init(ScannerOptions options)
        {
        }

        public void Apply(ScannerOptions options)
        {
        }
    }

    public abstract class Plugin
    {
        public abstract string Name { get; }

        public abstract ScannerOptions LoadOptions(IOptionsLoader loader);

        public abstract Scanner CreateScanner(String address, Login login, Dictionary<string, string> attributes, ScannerOptions options, ScanCompletedCallback callback, object userObject);

        public abstract IEnumerable<IPluginEditor> GetEditors();

        public virtual bool IsLoginRequired
        {
            get
            {
                return false;
            }
        }
    }
}
