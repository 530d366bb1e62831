/*
 * A named action with an image that raises Called each time Call runs. A ParameterId of
 * uint.MaxValue means the action has no parameter, and PID then returns null.
 */
namespace TwinCAT.Analytics.Engine
{
    using System;

    public class ModuleCallback
    {
        internal ModuleCallback(string name, string id, System.Drawing.Image image, uint parameterId = uint.MaxValue)
        {
            Name = name;
            CallbackId = id;
            Image = image;
            ParameterId = parameterId;
        }

        internal event EventHandler Called;

        public string Name { get; private set; }

        internal string CallbackId { get; private set; }

        public void Call()
        {
            Called?.Invoke(this, EventArgs.Empty);
        }

        public System.Drawing.Image Image { get; private set; }

        internal uint ParameterId { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        internal object PID
        {
            get
            {
                // uint.MaxValue marks "no parameter". Any other value is returned boxed as the
                // PID.
                if (ParameterId == uint.MaxValue)
                {
                    return null;
                }
                return ParameterId;
            }
        }
    }
}
