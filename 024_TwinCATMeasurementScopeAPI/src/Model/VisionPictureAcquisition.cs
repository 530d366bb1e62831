/*
 * ADS acquisition channel that receives raw picture buffers and turns them into 24-bit bitmaps for
 * display through UpdateImage. RefreshPictureData reads a data offset, width and height from fixed
 * header positions, checks that the pixel data fits, and copies it row by row into a locked
 * Bitmap. FPS and SampleTime are kept as reciprocals of each other, scaled by 10000000: changing
 * FPS sets SampleTime, and a base sample-time change recomputes FPS. Oversampling is always
 * rejected by validation, and most ADS addressing properties are hidden from the property grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;


namespace TwinCAT.Measurement.Scope.API.Model
{
    public class VisionPictureAcquisition : AdsAcquisition
    {
        public VisionPictureAcquisition() : base()
        {
            VSHierarchySettings = HierarchyVisibility.Default;
            // Set in the default constructor only. OnForceOversamplingValidating rejects true for
            // later assignments through validation.
            ForceOversampling = false;
        }

        public VisionPictureAcquisition(VisionPictureAcquisition vpi) : base(vpi) {

        }

        public event EventHandler<Bitmap> UpdateImage;

        #region Properties

        /// <summary>
        /// Frame rate in whole frames. It is excluded from XML and derived again from SampleTime.
        /// </summary>
        private int _fps;

        /// <summary>
        /// Gets or sets the FPS.
        /// </summary>
        /// <value>The FPS.</value>
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true), DisplayName("FPS"), Description(""), Category("Vision Picture")]
        [XmlIgnore]
        public int FPS
        {
            get => _fps;
            set
            {
                // Equal values are ignored, which stops the FPS and SampleTime recomputation once
                // both sides agree.
                if (_fps != value)
                {
                    var cmd = new MeasurementCommand($"{Title}.FPS <{value}->{_fps}>", Namespace);
                    if (OnFPSValidating(value))
                    {
                        cmd.PreValue = _fps;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeFPSChanged();
                            _fps = (int)preVal;
                            OnFPSChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeFPSChanged();
                            _fps = (int)setVal;
                            OnFPSChanged();
                        };
                        OnBeforeFPSChanged();

                        _fps = value;

                        OnFPSChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Called when [FPS validating].
        /// </summary>
        /// <returns>true if the validalland is successfully performed; otherwise false</returns>
        protected internal virtual bool OnFPSValidating(int value)
        {
            var args = new ValidatingEventArgs(value);
            FPSValidating?.Invoke(this, args);
            return !args.Cancel;
        }

        /// <summary>
        /// Occurs when [FPS validating].
        /// </summary>
        public event EventHandler<ValidatingEventArgs> FPSValidating;

        /// <summary>
        /// Called before [FPS changed].
        /// </summary>
        protected internal virtual void OnBeforeFPSChanged()
        {
            RaisePropertyChanging("FPS");
        }

        /// <summary>
        /// Occurs when [FPS changed].
        /// </summary>
        public event EventHandler FPSChanged;
        /// <summary>
        /// Called when [FPS changed].
        /// </summary>
        protected internal virtual void OnFPSChanged()
        {
            FPSChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("FPS", false);
            // Worked example: FPS 25 gives (uint)(0.04 × 10000000) = 400000. FPS 7 gives
            // 1428571.43, which truncates to 1428571.
            SampleTime = (uint)((1.0 / FPS) * 10000000);
        }
        #endregion

        #region Support 

        /// <summary>
        /// refreshes the icon.
        /// </summary>
        protected override void _RefreshIcon()
        {
            Icon = Resource.VisionAcquisition;
        }

        /// <summary>
        /// Called when [base sample time changed].
        /// </summary>
        protected internal override void OnBaseSampleTimeChanged()
        {
            base.OnBaseSampleTimeChanged();
            // Inverse of OnFPSChanged. For example, 1428571 gives 10000000 / 1428571 ≈ 7.000002,
            // which truncates to 7. Because SampleTime was truncated down, the round trip normally
            // returns the same FPS and the FPS setter records nothing.
            FPS = (int)(1.0 / SampleTime * 10000000);
        }

        /// <summary>
        /// Reads length bytes starting at startValue as a little-endian hex number by prepending
        /// each byte's two hex digits. For example, bytes 40 01 00 00 build "00000140", which
        /// parses to 320.
        /// </summary>
        private int ConvertByteArrayToInt(byte[] value, int startValue, int length)
        {
            var hexString = "";
            for (var i = startValue; i < (startValue + length); i++)
            {
                var tmpStr = value[i].ToString("x");
                hexString = value[i].ToString("x") + hexString;
                // Pads single-digit bytes such as 0x1 to "01" so every byte takes two hex
                // characters.
                if (tmpStr.Length == 1)
                    hexString = "0" + hexString;

            }
            
            // With four bytes, an 8-digit value whose top bit is set parses as a negative int, for
            // example "FFFFFFFF" gives -1.
            return int.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
        }

        private byte[] lastPicture = new byte[] {0};     
        public void RefreshPictureData(byte[] values)
        {
            try {
                // Compares references, so only the very same array instance is skipped, not an
                // equal copy.
                if (lastPicture == values) {
                    return;
                }

                // The data offset is a single byte, so pixel data can start at most 255 bytes in.
                var dataOffset = values[10];
                // Recorded before the size checks, so a buffer that is later rejected still counts
                // as the last one seen.
                lastPicture = values;

                var bytewidth = ConvertByteArrayToInt(values, 18, 4);
                // For example, a value of 230400 at offset 2 with width 320 gives 230400 / 320 / 3
                // = 240 rows. A width of 0 throws DivideByZeroException, which the catch below
                // hands to Errorhandler.
                var byteheight = ConvertByteArrayToInt(values, 2, 4) / bytewidth / 3; // pixel format is always 3 channels side by side

                // The long cast keeps width × height × 3 from overflowing. The check guarantees
                // every row read below stays inside the buffer.
                if (bytewidth > 0 && byteheight > 0 && values.Length - (long)bytewidth * byteheight * 3 >= dataOffset) {
                    var rowLength = bytewidth * 3;
                    var bitmap = new Bitmap(bytewidth, byteheight, PixelFormat.Format24bppRgb);
                    var bitmapData = bitmap.LockBits(new Rectangle(0, 0, bytewidth, byteheight), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                    try {
                        for (var y = 0; y < byteheight; y++) {
                            // Rows are copied one at a time because the bitmap stride is padded to
                            // a multiple of four bytes. For example, width 321 gives a row length
                            // of 963 and a stride of 964.
                            Marshal.Copy(values, dataOffset + y * rowLength, IntPtr.Add(bitmapData.Scan0, y * bitmapData.Stride), rowLength);
                        }
                    } finally {
                        // Unlocked in finally so the bitmap is released even if a copy throws.
                        bitmap.UnlockBits(bitmapData);
                    }

                    // The new Bitmap is passed to subscribers and is not disposed here.
                    UpdateImage?.Invoke(this, bitmap);
                }
            } catch (Exception ex)
            {
                Errorhandler(ex);
            }
        }

        internal void ClearBackgroundImage() {
            // A fresh empty array cannot match any incoming buffer, so the next buffer is always
            // drawn. The null image tells subscribers to clear their display.
            lastPicture = new byte[0];
            UpdateImage?.Invoke(this, null);
        }

        protected internal override bool OnForceOversamplingValidating(bool value)
        {
            // Accepts only false, so ForceOversampling cannot be switched on through validation.
            return !value;
        }
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            // Hides the ADS addressing and sampling properties that do not apply to picture
            // channels.
            SetBrowsable(false,
                "ArrayLength",
                "DataType",
                "IsArray",
                "UseTaskSampleTime",
                "SampleTime",
                "TimeOffset",
                "VariableSize",
                "IndexGroup",
                "IndexOffset",
                "RawUnit");
            // Makes SymbolName editable.
            SetReadOnly(false,
                "SymbolName"
            );
        }

        /// <summary>
        /// Built anew on each read, using the raw _variableSize field and the current property
        /// values.
        /// </summary>
        public override ChannelDescription Description => new ChannelDescription(TargetPort, DataType, IndexGroup, IndexOffset, _variableSize, FileHandle,
            UseTaskSampleTime,
            ForceOversampling,
            Oversample,
            ForceOversampling && IsArray,
            false,
            IsArray,
            DataAccess,
            TimeOffset,
            ArrayLength);

        #endregion
    }
}
