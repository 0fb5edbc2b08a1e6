namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A grade break of a VAL: its station and elevation.</summary>
    public class ValPIGradeBreak : ValPOBElement
    {
        public ValPIGradeBreak(double station, double elevation)
            : base(station, elevation)
        {
        }
    }
}
