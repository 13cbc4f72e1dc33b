// Stand-in for the host's base of WMI scanners: it asks WmiStandIn instead of a remote machine's WMI.
using System;
using System.Collections.Generic;
using System.Globalization;
using Sysavik.NetViewer.Plugins.API;

namespace Sysavik.NetViewer.Plugins.WMI
{
    public abstract class AbstractWmiScanner : Scanner
    {
        private readonly string address;
        private readonly ScanCompletedCallback callback;
        private readonly object userObject;

        protected AbstractWmiScanner(string address, Login login, Dictionary<string, string> attributes, ScannerOptions options, ScanCompletedCallback callback, object userObject)
        {
            this.address = address;
            this.callback = callback;
            this.userObject = userObject;
        }

        protected abstract string Namespace { get; }

        protected abstract string Query { get; }

        protected virtual string GetDetails(List<string> props, List<object> values)
        {
            return "";
        }

        protected virtual bool DecodeValue(object propValue, out long longValue, out string stringValue)
        {
            longValue = 0;
            stringValue = null;
            if (propValue == null || propValue is string)
            {
                return false;
            }
            longValue = Convert.ToInt64(propValue, CultureInfo.InvariantCulture);
            stringValue = Convert.ToString(propValue, CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Reports the smallest decoded value (ScannerOperation.Min) with the details.
        /// </summary>
        public override void Start()
        {
            bool found = false;
            long min = 0;
            string details;
            try
            {
                var props = new List<string>();
                var values = new List<object>();
                foreach (var instance in WmiStandIn.Query(address, Namespace, Query))
                {
                    props.AddRange(instance.Keys);
                    values.AddRange(instance.Values);
                }
                details = GetDetails(props, values);
                foreach (object value in values)
                {
                    if (DecodeValue(value, out long longValue, out _) && (!found || longValue < min))
                    {
                        min = longValue;
                        found = true;
                    }
                }
                if (!found)
                {
                    details = "The query returned no value.";
                }
            }
            catch (Exception e)
            {
                found = false;
                details = e.Message;
            }
            callback(found, min, details, userObject);
        }
    }
}
