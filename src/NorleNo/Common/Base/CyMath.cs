using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base
{
    public static class CyMath
    {
        /// <summary>
        /// Rounds up to the given number of decimal places, e.g. Ceiling(1.231, 2) =
        /// ceil(123.1)/100 = 1.24; negative counts round to tens, hundreds and so on.
        /// </summary>
        public static double Ceiling(double d, int deciamls)
        {
            double f = Math.Pow(10, deciamls);
            return Math.Ceiling(d * f) / f;
        }

        /// <summary>
        /// Rounds down to the given number of places, e.g. Floor(-1.231, 2) = floor(-123.1)/100 =
        /// -1.24.
        /// </summary>
        public static double Floor(double d, int deciamls)
        {
            double f = Math.Pow(10, deciamls);
            return Math.Floor(d * f) / f;
        }
        
        public static double Distance(PointF pt1, PointF pt2)
        {
            // The differences are taken in float before being widened, so precision is that of
            // float.
            float dx = pt2.X - pt1.X;
            float dy = pt2.Y - pt1.Y;
            double hypot = Math.Sqrt(dx * dx + dy * dy);
            return hypot;
        }

        public static double RadiansToDegrees(double radians)
        {
            return (radians * (180 / Math.PI));
        }

        public static double DegreesToRadians(double degrees)
        {
            return (degrees * (Math.PI / 180));
        }

        /// <summary>
        /// Y comes first as Atan2 wants; the result is in the range -PI to PI.
        /// </summary>
        public static double GetPointAngleRadians(PointF point, PointF center)
        {
            return Math.Atan2(point.Y - center.Y, point.X - center.X);
        }

        public static double GetPointAngleDegrees(PointF point, PointF center)
        {
            return (RadiansToDegrees(GetPointAngleRadians(point, center)));
        }

        /// <summary>
        /// Normalises any angle to [0, 360) while keeping the fractional part, e.g. -30.25 gives x
        /// = -31, frac = 0.75, m = 329, so the result is 329.75.
        /// </summary>
        public static float ConvertAngle(float angle)
        {
            // Split the angle into an integer and a fractional part.  Cast needed to avoid implicit upconversion.
            int x = (int)Math.Floor(angle);
            float frac = angle - x;
            int m;

            Math.DivRem(x, 360, out m);
            // DivRem keeps the sign of the dividend, so negative remainders are moved up by 360.
            if (m < 0)
                m += 360;

            return m + frac;
        }

        /// <summary>
        /// With this scale 10000 PPM is 1 percent, e.g. 2500 PPM gives 0.25.
        /// </summary>
        public static double ConvertPPMToPercent(double ppm)
        {
            // Although not quite the official definition of PPM, this is how we use PPM in Pheonix.
            return ppm / 10000.0;
        }

        public static double ConvertPercentToPPM(double percent)
        {
            // Although not quite the official definition of PPM, this is how we use PPM in Pheonix.
            return percent * 10000.0;
        }

        // We run into precision issues with Matrix.Rotate().  They result in the shapes not being
        // drawn or translated where expected AND in ghost trails, so we'll try to hack around these
        // issues by checking for these special cases from a reasonable source and falling back to 
        // RotateAt for others.
        public static Matrix GetMatrixRotateAt(float degrees, PointF pt)
        {
            Matrix saveMatrix = null;
            // >= 360 case still applies
            degrees %= 360f;
            if (degrees == 0f)
            {
                // Each exact case puts a rotation about the origin and the point's offset into one
                // matrix, then translating by minus the point finishes a rotate-at.
                saveMatrix = new Matrix(1, 0, 0, 1, pt.X, pt.Y);
            }
            else if (degrees == 90 || degrees == -270)
            {
                saveMatrix = new Matrix(0, 1, -1, 0, pt.X, pt.Y);
            }
            else if (degrees == 180 || degrees == -180)
            {
                saveMatrix = new Matrix(-1, 0, 0, -1, pt.X, pt.Y);
            }
            else if (degrees == 270 || degrees == -90)
            {
                saveMatrix = new Matrix(0, -1, 1, 0, pt.X, pt.Y);
            }
            if (saveMatrix != null)
            {
                saveMatrix.Translate(-pt.X, -pt.Y);
            }
            else
            {
                // Any angle that is not an exact multiple of 90 goes through the general RotateAt.
                saveMatrix = new Matrix();
                saveMatrix.RotateAt(degrees, pt);
            }

            return saveMatrix;
        }

        /// <summary>
        /// If min is greater than max, the result is always max.
        /// </summary>
        public static sbyte Clamp(sbyte value, sbyte min, sbyte max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static byte Clamp(byte value, byte min, byte max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static short Clamp(short value, short min, short max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static ushort Clamp(ushort value, ushort min, ushort max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static int Clamp(int value, int min, int max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static uint Clamp(uint value, uint min, uint max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static long Clamp(long value, long min, long max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static ulong Clamp(ulong value, ulong min, ulong max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        /// <summary>
        /// Math.Min and Math.Max return NaN if given NaN, so a NaN value comes back as NaN.
        /// </summary>
        public static float Clamp(float value, float min, float max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static double Clamp(double value, double min, double max)
        {
            return Math.Min(max, Math.Max(min, value));
        }

        public static decimal Clamp(decimal value, decimal min, decimal max)
        {
            return Math.Min(max, Math.Max(min, value));
        }
    }
}
