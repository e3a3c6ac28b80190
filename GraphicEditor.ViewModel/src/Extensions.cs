using System;

namespace GraphicEditor.ViewModel
{
    public static class Extensions
    {
        /// <summary>
        /// Converts a double color value to a byte value
        /// </summary>
        /// <param name="val">A double value that represents a color value.
        /// 
        /// The value must be between 0-1.  If the value is out of range,
        /// it will be automatically clipped.</param>
        public static byte ConvertColorChannel(this double val)
        {
            // Clamping keeps out-of-range input in 0-255; for example 1.5 gives 255 and 0.5 gives
            // floor(127.5) = 127.
            double v = RMUtility.Extensions.ExtensionMethods.Clamp(val, 0.0, 1.0);
            // Flooring means only exactly 1.0 maps to 255.
            return (byte)Math.Floor(255 * v);
        }
        public static double ConvertColorChannel(this byte val)
        {
            byte ret = RMUtility.Extensions.ExtensionMethods.Clamp(val, (byte)0, (byte)255);
            // Byte to fraction, for example 127 gives about 0.498, so a round trip through both
            // overloads can drop one step.
            return ret / 255.0;
        }
    }

}
