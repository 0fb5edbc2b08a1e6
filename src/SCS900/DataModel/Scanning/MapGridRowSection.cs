/*
 * Holds a public start and end integer pair for a map grid row section.
 */
namespace Brimeto.SCS900.DataModel.Scanning
{
    public class MapGridRowSection
    {
        public int start;
        public int end;
    }
}
