/*
 * Wraps a runtime COM object adapter as a measurement container, exposing its configuration values
 * and object id as read-only properties alongside image, icon, code-generation id and description
 * fields. Assigning TcObject first runs a cancellable validation event, then a before-change hook
 * only if an object was already set, then the change hook. Adapter state notifications are
 * filtered by object id before reaching an overridable hook. Disposal marks module sub-members as
 * orphans, then removes and disposes every sub-member and clears TcObject through the same setter.
 */
using System;
using System.Linq;
using System.ComponentModel;
using TwinCAT.Measurement.ProjectBase;
using Privalix.TwinCAT.RuntimeAdapterLib;
using System.Runtime.InteropServices;
using Privalix.TwinCAT.RuntimeProxyLib;
using System.IO;
using System.Drawing;


namespace TwinCAT.Analytics.Engine
{
    public partial class ObjectItem : TwinCAT.Measurement.ProjectBase.MeasurementMemberContainerBase
    {
        private Privalix.TwinCAT.RuntimeAdapterLib.TcComObjectAdapter _tcObject;
        private System.Drawing.Image _image;
        private System.Drawing.Bitmap _icon;
        private Guid _codeGenerationId;
        private string _description;



        internal ObjectItem(TcComObjectAdapter obj)
        {
             TcObject = obj;
        }

        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [Category("Analytics")]
        internal TcComObjectAdapter TcObject
        {
            get
            {
                return _tcObject;
            }
            private set
            {
                // The assignment is skipped when the value is unchanged or a validation handler
                // cancels it, so assigning null to an already-null object does nothing.
                if (_tcObject != value && OnTcObjectValidating(value))
                {
                    // Only a replacement triggers the before-change hook, so the first assignment
                    // from the constructor skips it.
                    if (_tcObject != null )
                        OnBeforeTcObjectChanged();

                    _tcObject = value;
                    OnTcObjectChanged();
                }
            }

        }

        protected internal virtual bool OnTcObjectValidating(TcComObjectAdapter value)
        {
            // Every handler shares the same args, so the last one to set Cancel decides; with no
            // handlers attached the result is true.
            ValidatingEventArgs args = new ValidatingEventArgs(value);
            args.Cancel = false;
            if (TcObjectValidating != null)
                TcObjectValidating(this, args);
            return !args.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> TcObjectValidating;
        public event EventHandler TcObjectChanged;




        /// <summary>
        /// These properties dereference TcObject directly and throw once it is null, for example
        /// after Dispose.
        /// </summary>
        public string ClassFactory => TcObject.Configuration.ClassFactory;
        public Guid Clsid => TcObject.Configuration.Clsid;
        public string GroupName => TcObject.Configuration.Group;
        public Guid Guid => TcObject.Configuration.Guid;
        public bool IsHidden => TcObject.Configuration.IsHidden;
        public string TcSmClass => TcObject.Configuration.TcSmClass;

        public uint ObjectId => TcObject.ObjectId;

        public System.Drawing.Image Image => _image;
        public System.Drawing.Bitmap Icon => _icon;

        public Guid CodeGenerationId => _codeGenerationId;
        public string Description => _description;


        private void _tcObject_StateChanged(uint oid, [ComAliasName("TcRuntimeProxyLib.TC_TCOM_STATE")] Privalix.TwinCAT.RuntimeProxyLib.TC_TCOM_STATE prevState, [ComAliasName("TcRuntimeProxyLib.TC_TCOM_STATE")] Privalix.TwinCAT.RuntimeProxyLib.TC_TCOM_STATE newState)
        {
            // Notifications for other object ids are ignored.
            if (oid != TcObject.ObjectId) return;
            OnObjectStateChanged(prevState, newState);
        }

        /// <summary>
        /// Empty by default so that derived classes can react to state transitions.
        /// </summary>
        protected virtual void OnObjectStateChanged(TC_TCOM_STATE prevState, TC_TCOM_STATE newState)
        {
        }

        /// <summary>
        /// Two characters are parsed as one base-16 byte, so "0AFF" gives {0x0A, 0xFF}. A trailing
        /// odd character is dropped by the integer halving, and non-hex characters make
        /// Convert.ToByte throw.
        /// </summary>
        private byte[] HexadecimalStringToByteArray(string input)
        {
            int outputLength = input.Length / 2;
            byte[] output = new byte[outputLength];
            using (StringReader sr = new StringReader(input))
            {
                for (int i = 0; i < outputLength; i++)
                    output[i] = Convert.ToByte(new string(new char[2] { (char)sr.Read(), (char)sr.Read() }), 16);
            }
            return output;
        }

        private System.Drawing.Image ImageFromByteArray(byte[] arr)
        {
            // Null or empty input yields null instead of throwing.
            if (arr == null || arr.Length == 0) return null;
            System.Drawing.Image ret = null;
            // The stream stays open for the lifetime of the image, as GDI+ requires.
            MemoryStream ms = new MemoryStream(arr);
            ret = System.Drawing.Image.FromStream(ms);
            return ret;
        }
        private System.Drawing.Bitmap BitmapFromByteArray(byte[] arr)
        {
            if (arr == null || arr.Length == 0) return null;

            // The stream is left open, as in ImageFromByteArray.
            MemoryStream ms = new MemoryStream(arr);
            System.Drawing.Bitmap ret = new Bitmap(ms);
            // Magenta pixels act as the transparency key colour.
            ret.MakeTransparent(System.Drawing.Color.Magenta);
            return ret;
        }

        protected bool disposed;
        public bool Disposed => disposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Module members are flagged as orphans before any of them is removed.
                    foreach (ModuleMember m in this.subMember.OfType<ModuleMember>())
                        m.IsOrphan = true;

                    // Always taking index 0 depends on RemoveMember shrinking subMember; otherwise
                    // this loop would not end.
                    while (this.subMember.Count > 0)
                    {
                        MeasurementMemberBase m = this.subMember[0];
                        RemoveMember(m);
                        (m as IDisposable)?.Dispose();
                    }

                    if (TcObject != null)
                    {
                        // Going through the setter runs the validation and change hooks, so a
                        // validation handler can veto this clear.
                        TcObject = null;
                    }
                }
            }
            // The finalizer path also sets this flag but leaves sub-members and TcObject
            // untouched.
            this.disposed = true;
        }
        ~ObjectItem()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the managed cleanup has already run.
            GC.SuppressFinalize(this);
        }
    }
}
