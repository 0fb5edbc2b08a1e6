/*
 * Checks NLLocation, NLMath and the formatters directly, without the shell. Inverse and Traverse2D
 * work in angles anticlockwise from +x, which GridAzimuth and the bearing formatter turn into
 * clockwise-from-north values.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Xunit;

namespace Tests
{
    public class GeometryTests
    {
        [Theory]
        [InlineData(1, 1, 45)]
        [InlineData(1, -1, 135)]
        [InlineData(-1, -1, 225)]
        [InlineData(-1, 1, 315)]
        public void InverseGridAzimuthIsClockwiseFromNorthInEachQuadrant(double dx, double dy, double degrees)
        {
            double angle;
            // Each offset is √2 away; (1, 1) is 45° clockwise from north, (1, −1) is 135°, and so
            // on around.
            double distance = new NLLocation(10, 20).Inverse(new NLLocation(10 + dx, 20 + dy), out angle);
            Assert.Equal(Math.Sqrt(2), distance, 9);
            Assert.Equal(degrees * Math.PI / 180, NLMath.GridAzimuth(angle), 9);
        }

        [Fact]
        public void AnglesRunAnticlockwiseFromXAndBearingsShowGridAzimuths()
        {
            // Angle 0 lies along +x, so 5 m moves east.
            NLLocation moved = new NLLocation(10, 20).Traverse2D(0, 5);
            Assert.Equal(15, moved.x, 9);
            Assert.Equal(20, moved.y, 9);
            double angle;
            new NLLocation(10, 20).Inverse(new NLLocation(10, 25), out angle);
            // Due north is π/2 from +x, and the bearing formatter shows it as 0°.
            Assert.Equal(Math.PI / 2, angle, 9);
            Assert.Equal("0°00'00\"", Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Bearings).ToString(angle).ToString());
        }

        [Fact]
        public void VerticalDistanceNeedsBothElevations()
        {
            double vd;
            // A missing Z on either side gives false and the missing marker; with both, vd is the
            // other minus this one: 5 − 7 = −2.
            Assert.False(new NLLocation(0, 0).VerticalDistance(new NLLocation(1, 1, 5), out vd));
            Assert.Equal(NLConstants.NL_MISSING_DOUBLE, vd);
            Assert.True(new NLLocation(0, 0, 7).VerticalDistance(new NLLocation(1, 1, 5), out vd));
            Assert.Equal(-2, vd);
        }

        [Fact]
        public void NoValueMarkerIsShownAsQuestionMark()
        {
            foreach (DoubleFormatTypes type in Enum.GetValues(typeof(DoubleFormatTypes)))
            {
                Assert.Equal("?", Formatters.Instance.GetDoubleFormatter(type).ToString(NLConstants.NL_MISSING_DOUBLE, false, true).ToString());
            }
        }

        [Fact]
        public void BearingRoundsUpIntoTheNextDegree()
        {
            // 359°59'59.9" rounds to the next whole second, 360°, which is shown as 0°00'00".
            double almost = (359 + 59.0 / 60 + 59.9 / 3600) * Math.PI / 180;
            Assert.Equal("0°00'00\"", Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Bearings).ToString(NLMath.GridAzimuth(almost)).ToString());
        }
    }
}
