namespace Brimeto.SCS900.Framework.Converter
{
    /// <summary>
    /// The kinds of value a double formatter shows.
    /// </summary>
    public enum DoubleFormatTypes
    {
        Distance,
        Easting,
        Northing,
        Elevation,
        /// <summary>A height difference, as read off a level.</summary>
        PhotoLevel,
        /// <summary>A grade (rise over run), as a percent or a ratio.</summary>
        Slope,
        /// <summary>A direction in radians anticlockwise from +x, shown as its grid azimuth in degrees, minutes and seconds.</summary>
        Bearings,
        /// <summary>A direction in radians anticlockwise from +x, shown as its grid azimuth in decimal degrees.</summary>
        BearingsDegrees,
        /// <summary>An angle in radians, shown in degrees, minutes and seconds.</summary>
        Angle,
        /// <summary>An area in square metres.</summary>
        Area,
        /// <summary>A volume in cubic metres.</summary>
        Volume,
        Height,
        SlopeDistance,
        VerticalDistance,
        /// <summary>A distance along an alignment, or an offset from it.</summary>
        ALIGNMENT_STATION,
        /// <summary>A northing shown beside an easting.</summary>
        CoordinatesSEE,
        /// <summary>An easting shown beside a northing.</summary>
        CoordinatesNEE,
        /// <summary>A signed value, such as a cut or fill.</summary>
        SevenDigitNoPaddingWithSign,
        /// <summary>A value to three decimals.</summary>
        ThreeDigitWithPadding,
        Offset,
        /// <summary>A station, in the station format set on the formatter.</summary>
        DOUBLE_FORMAT_STATION,
        /// <summary>A grade always as a ratio 1:run.</summary>
        SlopeAs1ToN,
        /// <summary>A plain number to three decimals.</summary>
        RegularNumbers,
        /// <summary>An angular tolerance, in degrees, minutes and seconds.</summary>
        OrientationTolerance,
        /// <summary>An orientation (a direction anticlockwise from +x), shown as its grid azimuth in degrees, minutes and seconds.</summary>
        DegMinSecOrientationCorrected,
        DistanceTolerance = Distance,
        DistanceCorrectedDisplay = Distance,
        ElevationCorrectedDisplay = Elevation,
        /// <summary>An easting, northing or height, as an elevation.</summary>
        NEHNumber = Elevation,
        Station = DOUBLE_FORMAT_STATION,
        DOUBLE_FORMAT_METRIC_L = Distance,
        DOUBLE_FORMAT_ELEVATION = Elevation,
        EASTING = Easting,
        NORTHING = Northing,
        FMT_ReportData_CoordE_Meters = Easting,
        FMT_ReportData_CoordN_Meters = Northing,
        FMT_ReportData_CoordZ_Meters = Elevation,
        FMT_ReportData_Coord_Meters = Distance,
        eDFT_Elevation_s4_6 = Elevation,
        eDFT_Distance_s6_5 = Distance,
        eDFT_XY_Area_s6_5 = Area,
        eDFT_Area_Volume = Volume,
        eDFT_ScaleFactor = RegularNumbers,
        /// <summary>A direction in radians, shown as an azimuth in mils (6400 to the turn).</summary>
        Mils = DegMinSecOrientationCorrected + 1,
        DEGREE_DECIMAL_8211 = BearingsDegrees,
        GRAD400_BEARING_8212 = Bearings,
        LABEL_BEARING = Bearings,
        LABEL_MIL = Mils,
        LINEAR_STATION_8205 = DOUBLE_FORMAT_STATION,
        ONE_DECIMAL_8193 = Offset,
        THREE_DECIMAL_8193 = Offset,
        THREE_DECIMAL_8195 = Elevation,
        DIST_DEFAULT = Distance,
        DIST_THOUSANDTHS_MANDATORY = Distance,
        UNIT_LINEAR = Distance,
        STAKEOUT_REPORT_COORD_FORMAT = Distance,
        STAKEOUT_REPORT_GRADE_FORMAT = VerticalDistance,
        LengthPrecise5Digit = Distance,
        Dimension = Distance,
        Unsigned2Digit = Distance,
        NonZeroOperation = Distance,
        HorizOffset = Offset,
        VertOffsetVOffset = VerticalDistance,
        RoadStaking_Slope = Elevation,
        Signed2Digit = SevenDigitNoPaddingWithSign,
        SignedNonZeroOperation = SevenDigitNoPaddingWithSign,
        Distance2Digit = Distance,
        Distance4Digit = VerticalDistance,
        Horizontal = Distance,
        Vertical = VerticalDistance
    }
}
